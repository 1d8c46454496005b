/*
 * Shows a short description for a stored premium reason. On tap, it logs analytics, animates the
 * button and opens a modal premium popup with the shared payment items and that reason. Until
 * Reson is set, the popup gets the field's default value.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Payments;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Analytics;
using System;
using Xamarin.Forms;

namespace QuoteTest.Components
{
    public partial class GoPremiumFooter : ContentView
    {
        private GoPremiumReasons reason;

        public GoPremiumFooter()
        {
            InitializeComponent();
            // XAML bindings in this view resolve against the view's own members.
            BindingContext = this;
        }

        public GoPremiumReasons Reson
        {
            set
            {
                reason = value;
                // The label updates as soon as the reason is assigned.
                description.Text = value.GetShortDescription();
            }
        }

        public async void OnGoToPremiumClicked(object sender, EventArgs eventArgs)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.GoPremiumFooterButton);

            // If the sender is not a View, this passes null.
            AnimationUtils.ButtonClickAnimation(sender as View);
            await PopupManager.PushModalAsync(new GoPremiumPopup(PaymentModel.Instance.PaymentItems, reason));
        }

        /// <summary>
        /// Gives callers access to the layout named in XAML.
        /// </summary>
        public StackLayout Holder => GoPremiumHolder;
    }
}
