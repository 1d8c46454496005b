/*
 * Builds one horizontal progress bar per principle and fills the current principle's bar over that
 * principle's reflect duration. StartAnimation runs a named animation alongside a cancellable
 * delay of the same length. A later StartAnimation or StopProgressAnimation cuts both short.
 * OnAnimationFinished then reports the bar's progress and whether the delay was cancelled.
 * Initialize must run before the index-based methods, which look bars up by child position.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Components.Utilities.ProgressBar;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Components.Popups.ReflectPopup.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReflectProgressBarController : ContentView
    {
        public event ReflectPopup.FinishedProgressAnimation OnAnimationFinished;

        /// <summary>
        /// Belongs to the latest StartAnimation call. The old source is cancelled before it is
        /// replaced, so an earlier awaiting call sees its own token as cancelled.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// The shared name lets AbortAnimation stop whichever fill this view last committed.
        /// </summary>
        private const string AnimationName = "ReflectProgressBarAnimation";

        public ReflectProgressBarController()
        {
            InitializeComponent(); 
        }

        private HorizontalProgressBar GetProgressBarByIndex(int index)
        {
            // Indexes outside 0..Count-1 return null, and the as-cast also yields null for a child
            // that is not a HorizontalProgressBar.
            if (index >= 0 && index < MainHolder.Children.Count)
            {
                return MainHolder.Children[index] as HorizontalProgressBar;
            }

            return null;
        }

        public void Initialize(int principlesCount)
        {
            var progressBars = new List<HorizontalProgressBar>();

            for (int i = 0; i < principlesCount; i++)
            {
                HorizontalProgressBar principleProgressBar = new HorizontalProgressBar();
                principleProgressBar.SetDynamicResource(BaseProgressBar.ProgressBarPlaceholderColorProperty, "ProgressBarPlaceholderBg");
                principleProgressBar.SetDynamicResource(BaseProgressBar.ProgressStartColorProperty, "ReflectPrimaryColor");
                principleProgressBar.SetDynamicResource(BaseProgressBar.ProgressEndColorProperty, "ReflectPrimaryVariant");
                principleProgressBar.CornerRadius = 3;

                progressBars.Add(principleProgressBar);
            }

            // Each bar goes into the next column to the right, so a bar's index matches its
            // principle's position. A count of 0 adds nothing.
            MainHolder.Children.AddHorizontal(progressBars);
        }

        public async void StartAnimation(int rendererIndex, PrincipleWrapper currentPrinciple)
        {
            // The previous fill is aborted so it stops writing its bar before the new one starts.
            this.AbortAnimation(ReflectProgressBarController.AnimationName);

            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            var cancellationToken = _cancellationTokenSource.Token;

            var currentProgressBar = GetProgressBarByIndex(rendererIndex);

            // Calculate the duration based on the remaining progress
            double startProgress = currentProgressBar.Progress;
            double targetProgress = 1.0;
            uint totalDuration = PrincipleUtil.GetReflectPrincipleDuration(currentPrinciple);
            // Only the unfilled share of the total is used. For example, a bar at 0.25 with a
            // 20000 ms total gets (1.0 - 0.25) * 20000 = 15000 ms, which keeps the fill speed
            // unchanged when it resumes.
            uint remainingDuration = (uint)((targetProgress - startProgress) * totalDuration);

            var animation = new Animation(d =>
            {
                currentProgressBar.Progress = (float)d;
            }, 
            startProgress, 
            targetProgress,
            Easing.Linear);

            animation.Commit(
                this,
                ReflectProgressBarController.AnimationName,
                length: remainingDuration,
                easing: Easing.Linear);

            try
            {
                // The delay matches the animation length, so the event below fires when the bar
                // should be full. Cancellation ends the wait early and is caught here.
                await Task.Delay((int)remainingDuration, cancellationToken);
            }
            catch (Exception)
            {
                // cancel exception is normal
            }

            // This runs after both completion and cancellation. The flag lets handlers tell a
            // stopped, partly filled bar from a finished one.
            OnAnimationFinished?.Invoke(currentProgressBar.Progress, cancellationToken.IsCancellationRequested);
        }

        public void SetCurrentProgress(int index, float progress)
        {
            var progressBar = GetProgressBarByIndex(index);
            // StartAnimation begins from the bar's current Progress, so a value set here becomes
            // the starting point of the next fill.
            progressBar.Progress = progress;
        }

        public void StopProgressAnimation()
        {
            this.AbortAnimation(ReflectProgressBarController.AnimationName);

            try
            {
                // Cancelling ends the pending StartAnimation delay, so that call raises
                // OnAnimationFinished with the cancelled flag set.
                _cancellationTokenSource?.Cancel();
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }
    }
}
