/*
 * Subscribes to Touch only when OnAttached finds both a native view and the element's TouchEffect.
 * Each handled event maps its masked action to a TouchActionType and converts the pointer's
 * position from pixels. The result goes to the effect with the pointer id and whether the pointer
 * is still in contact.
 */
using System.Linq;
using Android.Views;
using QuoteTest.Components.Utilities.CustomEffects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportEffect(typeof(QuoteTest.Droid.Scripts.UI.CustomEffects.AndroidTouchEffect), "TouchEffect")]

namespace QuoteTest.Droid.Scripts.UI.CustomEffects
{
    /// <summary>
    /// Raises TouchEffect's TouchAction from raw touch events on the control, or on the container when
    /// there is no control, with the point in units relative to the element.
    /// </summary>
    public class AndroidTouchEffect : PlatformEffect
    {
        View view;
        TouchEffect touchEffect;

        protected override void OnAttached()
        {
            view = Control ?? Container;
            touchEffect = (TouchEffect)Element.Effects.FirstOrDefault(e => e is TouchEffect);

            if (view != null && touchEffect != null)
            {
                view.Touch += View_Touch;
            }
        }

        protected override void OnDetached()
        {
            if (view != null)
            {
                view.Touch -= View_Touch;
            }
        }

        private void View_Touch(object sender, View.TouchEventArgs e)
        {
            var motionEvent = e.Event;
            TouchActionType type;
            switch (motionEvent.ActionMasked)
            {
                case MotionEventActions.Down: type = TouchActionType.Pressed; break;
                case MotionEventActions.Move: type = TouchActionType.Moved; break;
                case MotionEventActions.Up: type = TouchActionType.Released; break;
                case MotionEventActions.Cancel: type = TouchActionType.Cancelled; break;
                // Other actions are dropped, such as PointerDown and PointerUp for a second
                // finger, so only the first finger's press and release are reported.
                default: return;
            }

            // Pixels to units, e.g. 275 px at density 2.75 gives 100.
            var density = view.Context.Resources.DisplayMetrics.Density;
            // For Move the action index is 0, so with several fingers down only the first
            // pointer's position is reported.
            var index = motionEvent.ActionIndex;
            var point = new Point(motionEvent.GetX(index) / density, motionEvent.GetY(index) / density);

            // The last argument is true while the pointer is down or moving, and false on release
            // or cancel.
            touchEffect.OnTouchAction(Element, new TouchActionEventArgs(motionEvent.GetPointerId(index), type, point,
                type == TouchActionType.Pressed || type == TouchActionType.Moved));
        }
    }
}
