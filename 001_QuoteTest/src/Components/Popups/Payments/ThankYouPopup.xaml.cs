/*
 * Shows a popup page with a fixed thank-you message and resizes its holder element to the page's
 * current height on every layout pass. The OK button closes the popup and then records an
 * analytics tap. The two link handlers open URLs from dynamic settings and then record the click.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThankYouPopup : PopupPage
    {
        private float defaultWidth = 818;
        private float defaultHeight = 1792;
        /// <summary>
        /// Reference density that goes with defaultHeight: 1792 pixels at density 2 is a layout
        /// height of 896 units.
        /// </summary>
        private float density = 2;

        public ThankYouPopup()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Set each time the popup appears, which replaces any text this label already had.
            this.userName.Text = "Thank you for supporting LiveBy, it is much appreciated!";
        }

        private void CalculateScale()
        {
            var info = DeviceDisplay.MainDisplayInfo;

            // The device density cancels out, so holder.Scale ends up as Content.Height * 2 /
            // 1792. For example, a height of 896 gives 1 and a height of 700 gives about 0.78.
            var scale = ((Content.Height * info.Density) / defaultHeight);

            this.holder.Scale = scale * density / info.Density;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            // Runs after the base layout so that Content.Height has the new size, and runs again
            // on every later layout pass.
            CalculateScale();
        }

        private async void OnBtnOkClicked(object sender, EventArgs args)
        {
            await PopupManager.RemovePageAsync(this, true);

            // Tracking runs only after the awaited removal call completes.
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.ThankYouPopupOk);
        }

        public async void OnTermsOfServiceClicked(object sender, EventArgs e)
        {
            // The Uri constructor throws if the setting is null or not a valid absolute URI.
            // Tracking runs only after the launcher call returns.
            await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.termsOfServiceUrl));
            QuoteTest.Scripts.Utilities.Analytics.UserActionTracker.ClickedOnTermsOfService();

        }

        public async void OnPrivacyPoliceClicked(object sender, EventArgs eventArgs)
        {
            await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.privacyPoliceUrl));
            QuoteTest.Scripts.Utilities.Analytics.UserActionTracker.ClickedOnPrivacyPolicy();
        }
    }
}
