/*
 * Shared side of a touch-tracking routing effect, together with the event data it carries.
 * OnTouchAction forwards each touch report to TouchAction handlers with the element, not the
 * effect, as sender. Capture and ProcessLongPress are plain settable flags with no logic in shared
 * code.
 */
using System;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.CustomEffects
{
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("QuoteTest.TouchEffect")
        {
        }

        public bool Capture { set; get; }

        public bool ProcessLongPress { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }

        public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
    }


    public class TouchActionEventArgs : EventArgs
    {
        /// <summary>
        /// All four values are fixed here; the private setters keep handlers from changing them
        /// afterwards.
        /// </summary>
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { private set; get; }

        public TouchActionType Type { private set; get; }

        public Point Location { private set; get; }

        public bool IsInContact { private set; get; }
    }
}
