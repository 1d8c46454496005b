/*
 * Shows a popup offering a premium-access gift whose length in days comes from the user model's
 * feature status, plays a timed reveal animation, and claims the gift. The gift is claimed exactly
 * once, either by the claim button or, if the popup closes another way, when it disappears. The
 * sendClaim flag is how the button handler and OnDisappearing coordinate.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimGiftPopup : PopupPage
    {
        /// <summary>
        /// True once the button handler has claimed the gift; until then, closing the popup claims
        /// it in OnDisappearing.
        /// </summary>
        private bool sendClaim;
        
        public ClaimGiftPopup()
        {
            InitializeComponent();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            GiftDescription.Text = string.Format("Here’s a {0} DAYS GIFT to premium access on us!", UserModel.Instance.FeatureStatus.giftDurationInDays);
            
            StartAnimations();
        }

        protected override void OnDisappearing()
        {
	        base.OnDisappearing();

	        if (!sendClaim)
	        {
		        UserModel.Instance.ClaimGift();
	        }
			
        }

        /// <summary>
        /// The description fades in after 1.5 s, then after another 1.5 s the gift image fades in
        /// while sliding down from half the page height above. The button appears last, and its
        /// holder is enabled only then, so the claim cannot be tapped mid-animation.
        /// </summary>
        private async void StartAnimations()
        {
            GiftImage.Opacity = 0;

            await Task.Delay(1500);
            
            await GiftDescription.FadeTo(1, 600, Easing.SinIn);
            
            await Task.Delay(1500);

            GiftImage.Opacity = 0;
            GiftImage.FadeTo(1, 600, Easing.CubicIn);
            GiftImage.TranslationY = -Height/2;
            
            await GiftImage.TranslateTo(0, LogoImage.X, 600, Easing.CubicIn);

            await Task.Delay(400);
            
            await BtnClaim.FadeTo(1, 600);
            BtnClaimHolder.IsEnabled = true;
            BtnClaim.Opacity = 1;

        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);

            // Children are laid out at a fixed width of 414 and then scaled by the factor computed
            // from the actual width.
            base.LayoutChildren(x, y, 414, height);
            
            MainContent.ScaleX = scale;
            GiftContent.ScaleY = scale;
            
            BtnClaim.ScaleY = scale;

        }

        protected async void BtnClaim_Clicked(object sender, EventArgs e)
        {
            BtnClaim.IsEnabled = false;
            
            // Set before removing the page, because removal triggers OnDisappearing, which would
            // otherwise claim the gift a second time.
            sendClaim = true;
            
            UserModel.Instance.ClaimGift();
            
            await PopupManager.RemovePageAsync(this, true);
            
            // Runs only after the popup removal has been awaited.
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.ClaimedGift);
        }
	}
}
