/*
 * Shared side of a routing effect for long presses. The four Send methods raise the matching
 * events with empty arguments and do nothing when no handler is attached.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.CustomEffects
{
    public class LongPressedEffect : RoutingEffect
    {
        public event System.EventHandler OnLongPressStart;
        public event System.EventHandler OnLongPressEnd;
        public event System.EventHandler OnCancel;
        public event System.EventHandler OnMove;

        /// <summary>
        /// Xamarin.Forms resolves the effect by this "Group.Name" string, so it must match the
        /// platform effect's registration.
        /// </summary>
        public LongPressedEffect() : base("QuoteTest.LongPressedEffect")
        {
        }

        public void SendLongPressStart()
        {
            OnLongPressStart?.Invoke(this, System.EventArgs.Empty);
        }

        public void SendLongPressEnd()
        {
            OnLongPressEnd?.Invoke(this, System.EventArgs.Empty);
        }

        public void SendCancel()
        {
            OnCancel?.Invoke(this, System.EventArgs.Empty);
        }

        public void SendMove()
        {
            OnMove?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
