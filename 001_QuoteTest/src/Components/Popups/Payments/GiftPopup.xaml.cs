/*
 * Shows a popup that thanks the user, by name when one is set, and claims a gift for them. The
 * gift is claimed when OK is tapped or, if OK was never tapped, when the popup disappears. The
 * sendClaim flag carries that choice between the two handlers. Each layout pass rescales the
 * holder so the design height fits the current content height. The link handlers open the terms
 * and privacy URLs from the dynamic settings and then record the click.
 */
using System;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftPopup
    {
        float defaultWidth = 818;
        /// <summary>
        /// Design height used by CalculateScale: 896 doubled gives 1792.
        /// </summary>
        float defaultHeight = 896 * (float)2;

        float density = 2;

        bool sendClaim = false;

        public GiftPopup()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.userName.Text = String.IsNullOrEmpty(UserModel.Instance.Username) ? "Thank you for exploring Reflect, it is much appreciated!" : "Thank you " + UserModel.Instance.Username + " for exploring Reflect, it is much appreciated!";
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            // Covers closing without OK, so every exit path claims the gift exactly once.
            if (sendClaim == false)
            {
                UserModel.Instance.ClaimGift();
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)

        {

            base.LayoutChildren(x, y, width, height);



            CalculateScale();

        }



        void CalculateScale()

        {

            DisplayInfo device = DeviceDisplay.MainDisplayInfo;



            var newScale = (this.Content.Height * device.Density / defaultHeight);



            // Device density cancels out, so Scale is Content.Height * 2 / 1792. A content height
            // of 896 gives 1.0, and 448 gives 0.5.
            this.holder.Scale = newScale * density / device.Density;



            this.holder.ForceLayout();

            this.defaultHolder.ForceLayout();

        }

        async void OnBtnOkClicked(object sender, EventArgs args)
        {
            this.BtnCancel.IsEnabled = false;

            // Set before the removal so the later OnDisappearing skips its own claim.
            sendClaim = true;
            UserModel.Instance.ClaimGift();

            await PopupManager.RemovePageAsync(this, true);

            // Recorded only after the removal await completes.
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.ClaimedGift);
        }

        public async void OnTermsOfServiceClicked(System.Object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.termsOfServiceUrl));

            UserActionTracker.ClickedOnTermsOfService();
        }

        public async void OnPrivacyPoliceClicked(System.Object sender, EventArgs eventArgs)
        {
            await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.privacyPoliceUrl));

            UserActionTracker.ClickedOnPrivacyPolicy();
        }

    }
}
