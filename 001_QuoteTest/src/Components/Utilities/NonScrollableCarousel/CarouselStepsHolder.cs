/*
 * Runs a step-by-step carousel. Its first child is a layout that holds the steps side by side,
 * each as wide as the holder, and a move slides that inner layout by changing its TranslationX.
 * Initialize subscribes to each BaseCarouselStep's next request and prepares the first step. Each
 * move calls BeforeHide on the leaving step and Prepare on the arriving one, waits its
 * DelayShowing, slides, calls Show and then AfterHide on the leaving step. Next and previous moves
 * report step start and end to AnalyticsTracker, and OnFinished fires after the last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.NonScrollableCarousel
{
    public class CarouselStepsHolder : StackLayout
    {
        /// <summary>
        /// Prefix of the analytics event names, sent as FlowName plus "Start" or "End".
        /// </summary>
        public string FlowName { get; set; } = "FtueFlow";

        public event EventHandler OnFinished;
        public event EventHandler OnNextStarted;

        /// <summary>
        /// When above zero, Initialize copies it into every step's NextButtonDelayMillis; zero or
        /// less keeps each step's own value.
        /// </summary>
        public int OverrideBtnNextFadeIn {get; set;}

        /// <summary>
        /// Index of the visible step. After OnFinished it equals the step count, so ShowNextStep
        /// and ShowPreviousStep then return at once.
        /// </summary>
        private int scrollIndex;
        /// <summary>
        /// Set while a delay and slide are running, so repeated taps cannot start moves that
        /// overlap.
        /// </summary>
        private bool isAnimating;

        /// <summary>
        /// Detaches the handlers that Initialize attached; errors go to AnalyticsTracker instead of
        /// escaping the finalizer.
        /// </summary>
        ~CarouselStepsHolder()
        {
            try
            {
                var layout = InnerHolder;
                if (layout == null) return;
                for (int i = 0; i < layout.Children.Count; i++)
                {
                    if (layout.Children[i] is BaseCarouselStep feature)
                        feature.OnNextClicked -= OnNextClicked;
                }
            }
            catch (Exception ex)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(ex);
            }
        }

        /// <summary>
        /// The steps must already be in the inner layout, and each call adds another OnNextClicked
        /// subscription per step.
        /// </summary>
        public void Initialize()
        {
            var ctx = BindingContext;

            var layout = InnerHolder;
            if (layout == null) return;
            for (int i = 0; i < layout.Children.Count; i++)
            {
                if (layout.Children[i] is BaseCarouselStep feature)
                {
                    feature.OnNextClicked += OnNextClicked;
                    if (i == 0)
                    {

                        // Only the first step is prepared and tracked here; step 1 only gets its
                        // images preloaded, ready for the first slide.
                        feature.Prepare(ctx, 0);
                        feature.PreloadImages(0);
                        TrackOnStart(feature);
                    }
                    if (i == 1)
                    {
                        feature.PreloadImages(1);

                    }
                    if (OverrideBtnNextFadeIn > 0)
                    {
                        feature.NextButtonDelayMillis = OverrideBtnNextFadeIn;
                    }
                }
            }

            // Starts preloading three compiled background images through FFImageLoading without
            // awaiting the tasks.
            if(PreloadBackgroundImages)
            {
                FFImageLoading.ImageService.Instance.LoadCompiledResource("loop_ftue_bg_1.jpg").PreloadAsync();
                FFImageLoading.ImageService.Instance.LoadCompiledResource("loop_ftue_bg_2.jpg").PreloadAsync();
                FFImageLoading.ImageService.Instance.LoadCompiledResource("loop_ftue_bg_3.jpg").PreloadAsync();
            }
        }

        public bool PreloadBackgroundImages {get; set;} = true;

        public int CurrentIndex
        {
            get { return scrollIndex; }
        }

        public int TotalSteps { get { return InnerHolder.Children.Count; } }


        /// <summary>
        /// The first child if it is a Layout&lt;View&gt;; null when there are no children or the
        /// first child is another kind of view.
        /// </summary>
        private Layout<View> InnerHolder
        {
            get
            {
                if (Children.Count > 0) return Children[0] as Layout<View>;
                return null;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            var layout = InnerHolder;
            if (layout != null)
            {
                for (int i = 0; i < layout.Children.Count; i++)
                {
                    // Gives every step the holder's full width, so one step width is the slide
                    // distance and MoveToNextStep can sum WidthRequest values into an offset.
                    layout.Children[i].WidthRequest = width;

                }
            }
        }

        public void OnNextClicked(object sender, EventArgs eventArgs)
        {
            ShowNextStep();
        }

        public async void ShowPreviousStep()
        {
            if (isAnimating)
                return;

            // There is nothing before step 0, and after OnFinished the index equals the count.
            if (scrollIndex == 0 || scrollIndex >= InnerHolder.Children.Count)
                return;

            var layout = InnerHolder;
            var prevItem = layout.Children[scrollIndex] as BaseCarouselStep;
            prevItem?.BeforeHide(BindingContext);
            TrackOnEnd(prevItem);
            scrollIndex--;
            var nextItem = layout.Children[scrollIndex];
            var baseFtueComponent = nextItem as BaseCarouselStep;
            baseFtueComponent?.Prepare(BindingContext, scrollIndex);
            TrackOnStart(baseFtueComponent);

            isAnimating = true;

            if(baseFtueComponent != null && baseFtueComponent.DelayShowing > 0)
            {
                await Task.Delay(baseFtueComponent.DelayShowing);
            }

            // Slides right by one step width; at step 2 with 360-wide steps, TranslationX goes
            // from -720 to -360.
            await layout.TranslateTo(layout.TranslationX + nextItem.Width, 0, 400, Easing.SinOut);
            baseFtueComponent?.Show(BindingContext);
            isAnimating = false;
            prevItem?.AfterHide(BindingContext);
        }

        private async void ShowNextStep()
        {
            if (isAnimating)
                return;

            var layout = InnerHolder;
            if (scrollIndex >= layout.Children.Count)
                return;

            var prevItem = layout.Children[scrollIndex] as BaseCarouselStep;
            prevItem?.BeforeHide(BindingContext);
            TrackOnEnd(prevItem);
            scrollIndex++;
            // Going past the last step raises OnFinished without sliding, which leaves scrollIndex
            // equal to the step count.
            if (scrollIndex >= layout.Children.Count)
            {
                OnFinished?.Invoke(this, EventArgs.Empty);
                return;
            }
            var nextItem = layout.Children[scrollIndex];
            var baseFtueComponent = nextItem as BaseCarouselStep;
            // Preloads the step after the one being shown, so its images are ready for the
            // following move.
            var preloadIndex = scrollIndex+1;
            if(preloadIndex < layout.Children.Count)
            {
                (layout.Children[preloadIndex] as BaseCarouselStep)?.PreloadImages(preloadIndex);
            }
            baseFtueComponent?.Prepare(BindingContext, scrollIndex);
            TrackOnStart(baseFtueComponent);
            OnNextStarted?.Invoke(this, EventArgs.Empty);
            isAnimating = true;

            if(baseFtueComponent != null && baseFtueComponent.DelayShowing > 0)
            {
                await Task.Delay(baseFtueComponent.DelayShowing);
            }

            await layout.TranslateTo(layout.TranslationX - nextItem.Width, 0, 400, Easing.SinOut);
            baseFtueComponent?.Show(BindingContext);
            isAnimating = false;
            prevItem?.AfterHide(BindingContext);
        }


        public async void MoveToNextStep(int index, bool animate)
        {
            if (isAnimating)
                return;

            var layout = InnerHolder;
            if (index < 0 || index >= layout.Children.Count)
                return;
            // After OnFinished the index is past the end, so there may be no step to hide.
            var currentItem = scrollIndex < layout.Children.Count ? layout.Children[scrollIndex] as BaseCarouselStep : null;
            currentItem?.BeforeHide(BindingContext);

            double translationX = 0;
            // The offset is the sum of the widths of all earlier steps. With 360-wide steps and
            // index 2, the layout ends at TranslationX -720 whatever step was showing before.
            for (int i = 0; i < index; i++)
            {
                translationX += layout.Children[i].WidthRequest;
            }
            scrollIndex = index;
            var nextItem = layout.Children[scrollIndex];
            var baseFtueComponent = nextItem as BaseCarouselStep;
            baseFtueComponent?.PreloadImages(scrollIndex);
            baseFtueComponent?.Prepare(BindingContext, scrollIndex);

            if(baseFtueComponent != null && baseFtueComponent.DelayShowing > 0)
            {
                await Task.Delay(baseFtueComponent.DelayShowing);
            }

            if (animate)
                await layout.TranslateTo(-translationX, 0, 400, Easing.SinOut);
            else
                layout.TranslationX = -translationX;

            baseFtueComponent?.Show(BindingContext);
            isAnimating = false;
            currentItem?.AfterHide(BindingContext);
        }

        /// <summary>
        /// Both tracking methods reuse this one instance and clear it on every call. TrackOnEnd
        /// runs before the index changes and TrackOnStart after, so "step" carries the leaving and
        /// the arriving index in turn.
        /// </summary>
        private Dictionary<string, object> eventParams = new Dictionary<string, object>();
        private void TrackOnStart(BaseCarouselStep baseCarouselStep)
        {
            eventParams.Clear();
            eventParams.Add("step", scrollIndex.ToString());
            if(baseCarouselStep != null)
                baseCarouselStep.TrackOnStarted(eventParams);
            Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent(FlowName+"Start", eventParams);
        }

        private void TrackOnEnd(BaseCarouselStep baseCarouselStep)
        {
            eventParams.Clear();
            eventParams.Add("step", scrollIndex.ToString());
            if(baseCarouselStep != null)
                baseCarouselStep.TrackOnEnded(eventParams);
            Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent(FlowName+"End", eventParams);
        }

    }
}
