/*
 * Shows a short description for a premium-upgrade reason and, when its button is tapped, logs the
 * tap, animates the button, awaits the trial-first payment popup for that reason, then sends an
 * analytics event naming it. The reason comes only from the write-only Reson setter; until that is
 * set, the field holds its default value.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Analytics;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Payments
{
    public partial class GoPremiumFooter : ContentView
    {
        GoPremiumReason reason;

        public GoPremiumFooter()
        {
            InitializeComponent();

            // XAML bindings resolve against this view's own properties.
            BindingContext = this;
        }

        public GoPremiumReason Reson
        {
            set
            {
                reason = value;
                description.Text = value.GetShortDescription();
            }
        }

        public bool PremiumHeaderImageVisible
        {
            get => PremiumHeaderImage.IsVisible;
            set => PremiumHeaderImage.IsVisible = value;
        }

        public async void OnGoToPremiumClicked(object sender, System.EventArgs eventArgs)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.GoPremiumFooterButton);

            Utilities.AnimationUtils.ButtonClickAnimation(sender as View);

            await PaymentConversionPopup.ShowWithTrialPriority(reason);

            // Sent only after the popup task completes.
            AnalyticsTracker.SendEvent("ClickedOnGoPremiumButton", "reason", reason.ToString());            
        }

        public StackLayout Holder => GoPremiumHolder;
    }
}
