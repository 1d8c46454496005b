/*
 * Helpers and extension methods that run Xamarin.Forms animations on views: a press bounce, an
 * endless pulse, colour fades for a background or a frame border, a counting label and a stepped
 * vertical scroll. The colour fades start from the element's current colour and build a linear
 * blend towards the target. They hand that blend to a private helper, which wraps View.Animate in
 * a TaskCompletionSource so that callers can await the end. The animation name acts as a handle.
 * The pulse aborts an earlier run with the same name, and the colour fades skip the call while
 * theirs is still running.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities
{
    public static class AnimationUtils
    {
        /// <summary>
        /// async void, so callers can neither await this nor catch its exceptions. The two scale
        /// steps run in sequence: down to 0.95 over 150 ms, then back to 1 over 175 ms.
        /// </summary>
        public static async void ButtonClickAnimation(Xamarin.Forms.View view)
        {
            if (view == null) return;
            await view?.ScaleTo(0.95, 150, Easing.SinIn);
            await view?.ScaleTo(1, 175, Easing.SinIn);
        }

        /// <summary>
        /// Both scale animations start before either one is awaited. The returned task completes
        /// once both have finished.
        /// </summary>
        public static async Task ButtonClickAnimationAsync(View view)
        {
            var zoomIn = view.ScaleTo(0.95, 150, Easing.SinIn);
            var zoomOut = view.ScaleTo(1, 175, Easing.SinIn);
            await Task.WhenAll(zoomIn, zoomOut);
        }

        /// <summary>
        /// The pulse loops forever because the repeat callback always returns true, so it stops
        /// only when AbortAnimation is called with the same name. Each frame lasts 16 ms and each
        /// cycle takes length ms.
        /// </summary>
        public static void PulseAnimation(this VisualElement visualElement, string animationName, uint length = 1200)
        {
            double min = 1;
            double max = 1.25;
            double diff = (max - min) / 2;

            // d runs from 1 to 1.25 and diff is 0.125, so the scale rises with d up to 1.125 and
            // then mirrors back down. For example, d = 1.2 gives 1 + (1.25 - 1.2) = 1.05, and d =
            // 1.25 gives 1.
            var animate = new Animation((d) =>
            {
                if (d < min + diff) visualElement.Scale = d;
                else visualElement.Scale = min + (max - d);
            }, min, max);

            // Aborting first means that restarting a pulse with the same name replaces the old
            // loop.
            visualElement.AbortAnimation(animationName);
            animate.Commit(visualElement, animationName, 16, length, Easing.SinOut, null, () => true);
        }

        /// <summary>
        /// If a fade with this name is already running, nothing starts and the method returns an
        /// already completed task holding false.
        /// </summary>
        public static Task<bool> ChangeBackgroundColorTo(this Xamarin.Forms.View self, Color newColor,
         uint length = 250, Easing easing = null)
        {
            Task<bool> animation = Task.FromResult(false);
            if (self.AnimationIsRunning("ChangeBackgroundColorTo") == false)
            {
                Color fromColor = self.BackgroundColor;
                try
                {
                    // t goes from 0 to 1. Each channel moves linearly from the starting colour to
                    // newColor. For example, with R going from 0.2 to 0.6, t = 0.5 gives 0.4.
                    Func<double, Color> transform = (t) =>
                     Color.FromRgba(fromColor.R + t * (newColor.R - fromColor.R),
                         fromColor.G + t * (newColor.G - fromColor.G),
                         fromColor.B + t * (newColor.B - fromColor.B),
                         fromColor.A + t * (newColor.A - fromColor.A));
                    animation = TransmuteColorAnimation(self, "ChangeBackgroundColorTo", transform, length, easing);
                }
                catch (Exception)
                {
                    // If building the animation throws, the background is set back to the colour
                    // it had before.
                    self.BackgroundColor = fromColor;
                }
            }
            return animation;
        }

        public static Task<bool> ChangeBorderColorTo(this Xamarin.Forms.Frame self, Color newColor,
         uint length = 250, Easing easing = null)
        {
            // Same guard as the background fade, keyed on the name "ChangeBorderColorTo".
            Task<bool> animation = Task.FromResult(false);
            if (self.AnimationIsRunning("ChangeBorderColorTo") == false)
            {
                Color fromColor = self.BorderColor;
                try
                {
                    Func<double, Color> transform = (t) =>
                     Color.FromRgba(fromColor.R + t * (newColor.R - fromColor.R),
                         fromColor.G + t * (newColor.G - fromColor.G),
                         fromColor.B + t * (newColor.B - fromColor.B),
                         fromColor.A + t * (newColor.A - fromColor.A));
                    animation = TransmuteBorderColorAnimation(self, "ChangeBorderColorTo", transform, length, easing);
                }
                catch (Exception)
                {
                    self.BackgroundColor = fromColor;
                }
            }
            return animation;
        }

        /// <summary>
        /// The returned task completes with the flag from the finished callback, which
        /// Xamarin.Forms sets to true when the animation was cancelled. A null easing falls back to
        /// Linear, and frames are 16 ms apart.
        /// </summary>
        private static Task<bool> TransmuteColorAnimation(Xamarin.Forms.View button, string name, Func<double, Color> transform, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();

            button.Animate(name, transform, color => button.BackgroundColor = color, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }

        private static Task<bool> TransmuteBorderColorAnimation(Xamarin.Forms.Frame button, string name, Func<double, Color> transform, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();

            button.Animate(name, transform, color => button.BorderColor = color, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Each frame truncates the current value to an int and writes it to Text. For example,
        /// counting from 0 to 10 shows 0 through 10, and a start value above the end value counts
        /// down.
        /// </summary>
        public static Task<bool> AnimateLabelChangeValue(Label label, int startValue, int endValue, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();

            label.Animate("IncreaseAnimation", d => label.Text = ((int)d).ToString(), startValue, endValue, 16, length, easing, (d, b) => taskCompletionSource.SetResult(b));
            return taskCompletionSource.Task;
        }

        public static Task<bool> ScrollToVertically(ScrollView scrollView, Point endValue, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();

            // x stays at endValue.X while y moves from the current ScrollY to endValue.Y. Each
            // frame calls ScrollToAsync without animation and without awaiting it.
            Animation animation = new Animation(y => scrollView.ScrollToAsync(endValue.X, y, false),
                scrollView.ScrollY, endValue.Y);
            animation.Commit(scrollView, "Scroll", 16, length, easing, (d, b) => taskCompletionSource.SetResult(b));

            return taskCompletionSource.Task;
        }

    }
}
