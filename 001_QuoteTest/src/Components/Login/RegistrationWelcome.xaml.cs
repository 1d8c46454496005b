/*
 * Registration step view that plays a timed fade-in sequence ending with a quote and a next
 * button. The host calls Initialize with a callback, and the button click forwards to that
 * callback. CanGoToNextStep stays false until the whole sequence has played. Layout draws the
 * content at a fixed width and scales it to fit.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Components.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationWelcome : ContentView, ILoginStep
    {
        /// <summary>
        /// Set by Initialize and called by OnBtnNextClicked.
        /// </summary>
        private Action<object, EventArgs> goToNextStep;
        /// <summary>
        /// Set true only after the final fade completes, so an interrupted sequence keeps it false.
        /// </summary>
        private bool animationsFinished = false;

        public RegistrationWelcome()
        {
            InitializeComponent();
        }

        public bool CanGoToNextStep()
        {
            return animationsFinished;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = Scripts.Utilities.ViewUtility.CalculateScaleForWidth(width);

            // Children are laid out at a fixed 414 width, then scaled.
            base.LayoutChildren(x, y, 414, height);
            MainHolder.ScaleX = scale;
            MainContent.ScaleY = scale;
            BtnNextHolder.ScaleY = scale;

            // A negative bottom margin takes up the height lost to vertical scaling: scale 0.9
            // with height 800 gives -80.
            MainContent.Margin = new Thickness(0, 0, 0, -(1 - scale) * height);
        }

        /// <summary>
        /// Because this is async void, the caller cannot await the sequence and must poll
        /// CanGoToNextStep.
        /// </summary>
        public async void Initialize(LoginSettings settings, string username, Action<object, EventArgs> goToNext)
        {
            goToNextStep = goToNext;
            BtnNext.Opacity = 0;

            AnalyticsTracker.SendEvent("RegistrationQuoteShownAnimationStart",
                                       "quoteId", settings.RegistrationQuote?.id.ToString());

            Quote.LikesLabel.IsVisible = false;
            Quote.Quote = settings.RegistrationQuote;

            await Task.Delay(1000);
            await Description.FadeTo(1, 600, Easing.SinIn);
            await Task.Delay(1000);
            await Subtitle.FadeTo(1, 600, Easing.SinIn);
			await Task.Delay(1000);
			await LabelSecondDescription.FadeTo(1, 600, Easing.SinIn);
			await Task.Delay(2400);
			// This fade is not awaited, so the quote fades in while the second description fades
			// out.
			LabelSecondDescription.FadeTo(0, 600, Easing.SinOut);
            await Quote.FadeTo(1, 800, Easing.SinIn);
            await Task.Delay(1000);
            await BtnNext.FadeTo(1, 600, Easing.SinIn);

            animationsFinished = true;
            AnalyticsTracker.SendEvent("RegistrationQuoteShownAnimationFinished");
        }

        public bool HasNextStep()
        {
            return true;
        }

        public void OnFinished()
        {
            AnalyticsTracker.SendEvent("FinishedRegistrationQuoteStep");
        }

        private void OnBtnNextClicked(object obj, EventArgs eventArgs)
        {
            // The null-conditional makes a click before Initialize do nothing.
            goToNextStep?.Invoke(obj, eventArgs);
        }
    }
}
