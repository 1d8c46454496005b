/*
 * A platform effect, registered as "QuoteTest.LongPressedEffect", that turns Android touch events
 * into calls on the LongPressedEffect attached to the same Forms element. A Down event posts
 * SendLongStart on a Handler after the configured LongPressDuration. Cancel and early Up events
 * remove that pending post, while an Up after the duration sends the press end. longPressStarted
 * is shared between the touch handler and the delayed callback, which checks it before firing.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Color = Xamarin.Forms.Color;
using View = Android.Views.View;
using QuoteTest.Components.Utilities.CustomEffects;
using QuoteTest.Scripts.Platform;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Rectangle = Xamarin.Forms.Rectangle;

[assembly: ResolutionGroupName("QuoteTest")]
[assembly: ExportEffect(typeof(QuoteTest.Droid.Scripts.UI.CustomEffects.AndroidLongPressedEffect), "LongPressedEffect")]

namespace QuoteTest.Droid.Scripts.UI.CustomEffects
{
    public class AndroidLongPressedEffect : PlatformEffect
    {
        /// <summary>
        /// Keeps OnAttached and OnDetached from subscribing or unsubscribing twice.
        /// </summary>
        bool _attached;

        public AndroidLongPressedEffect()
        {
        }

        bool longPressStarted;
        Handler handler = new Handler();
        private LongPressedEffect longPressedEffect;

        protected override void OnAttached()
        {
            if (!_attached)
            {
                if (Control != null)
                {
                    // Elements without a native control are handled through their Container.
                    Control.Touch += Control_Touch;
                }
                else
                {
                    Container.Touch += Control_Touch;
                }

                // Cached once. It stays null if the element lacks a LongPressedEffect, and every
                // call through it uses ?.
                longPressedEffect = (LongPressedEffect)Element.Effects.FirstOrDefault(e => e is LongPressedEffect);

                _attached = true;
            }
        }

        private void ScheduleStart()
        {
            handler.PostDelayed(SendLongStart, QuoteTest.Scripts.Platform.PlatformConfiguration.Settings.LongPressDuration);
        }

        void SendLongStart()
        {
            if (longPressStarted)
            {
                // The start notification is sent on the main thread.
                Device.InvokeOnMainThreadAsync(() =>
                {
                    longPressedEffect?.SendLongPressStart(); // Send here
                });
            }
        }

        private void Control_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event == null)
                return;

            // Move and other actions are ignored, so moving the finger does not cancel the press.
            if (e.Event.ActionMasked != MotionEventActions.Down && e.Event.ActionMasked != MotionEventActions.Up && e.Event.ActionMasked != MotionEventActions.Cancel)
                return;

            if (e.Event.ActionMasked == MotionEventActions.Down)
            {
                ScheduleStart();
                longPressStarted = true;
            }
            else if (e.Event.ActionMasked == MotionEventActions.Cancel && longPressStarted)
            {
                handler.RemoveCallbacks(SendLongStart);
                longPressStarted = false;
                longPressedEffect?.SendCancel();
            }
            else if (e.Event.ActionMasked == MotionEventActions.Up && !IsInLongPressDuration(e.Event) && longPressStarted)
            {
                handler.RemoveCallbacks(SendLongStart);
                longPressStarted = false;
            }
            else
            {
                // Reached for an Up after at least LongPressDuration, and also for an Up or Cancel
                // arriving when no press had started.
                try
                {
                    longPressedEffect?.SendLongPressEnd();
                    longPressStarted = false;
                }
                catch (Exception ex)
                {
                    AnalyticsTracker.TrackError(ex);
                }
            }
        }

        protected override void OnDetached()
        {
            if (_attached)
            {
                if (Control != null)
                {
                    Control.Touch -= Control_Touch;
                }
                else
                {
                    Container.Touch -= Control_Touch;
                }
                _attached = false;
            }
        }
        
        public static bool IsLongPressUp(MotionEvent motionEvent)
        {
            return motionEvent.Action == MotionEventActions.Up && IsInLongPressDuration(motionEvent);
        }

        public static bool IsInLongPressDuration(MotionEvent motionEvent)
        {
            // Times are in milliseconds. With a 500 ms duration, a press from 1000 to 1600 lasts
            // 600 ms and counts as long.
            return motionEvent.EventTime - motionEvent.DownTime >= QuoteTest.Scripts.Platform.PlatformConfiguration.Settings.LongPressDuration;
        }
    }
}
