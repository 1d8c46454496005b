/*
 * Shows a premium-upsell toast that closes itself after four Ticker.Tick1Second events, or opens
 * the payment conversion popup with its stored reason when the button is tapped. The constructor
 * subscribes to the ticker, and OnDisappearing unsubscribes.
 */
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoPremiumToast : PopupPage
    {
        const int DurationInSeconds = 4;

        /// <summary>
        /// Ticks counted since construction.
        /// </summary>
        int secondsPassed;

        GoPremiumReason reason;

        public GoPremiumToast(string message, GoPremiumReason reason)
        {
            InitializeComponent();
            this.reason = reason;
            lblText.Text = message;
            Ticker.Tick1Second += Tick;
        }

        private void Tick()
        {
            secondsPassed++;
            // With >=, removal is requested again on each later tick until OnDisappearing
            // unsubscribes.
            if (secondsPassed >= DurationInSeconds)
            {
                _ = PopupManager.RemovePageAsync(this, true);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without this, the static event would keep calling Tick on the closed page.
            Ticker.Tick1Second -= Tick;
        }

        public static GoPremiumToast Show(string message, GoPremiumReason reason)
        {
            return new GoPremiumToast(message, reason);
        }

        async void OnGoToPremiumClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.GoPremiumToastButton);
            AnimationUtils.ButtonClickAnimation(sender as View);
            // Not awaited, so the conversion popup is requested without waiting for the toast to
            // close.
            _ = PopupManager.RemovePageAsync(this, true);
            await PaymentConversionPopup.ShowWithTrialPriority(reason);
        }

        protected override bool OnBackgroundClicked()
        {
            // Logs the close before the base class decides the result.
            UserInteractionAnalyticTracking.PopupClosed();
            return base.OnBackgroundClicked();
        }
    }
}
