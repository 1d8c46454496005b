/*
 * Shows a premium-purchase popup with three payment items and buys the one the user taps through
 * PaymentModel. If prices are already loaded, the items show at once. Otherwise the item group is
 * hidden, Cancel is disabled and the popup subscribes to the price-load events, while OnAppearing
 * pushes a loading popup. Whichever price event fires first pops that loading popup, unsubscribes
 * both handlers and re-enables Cancel. Each layout pass rescales the holder element to the screen
 * height.
 */
using System;
using System.Collections.Generic;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Payments;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoPremiumPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        GoPremiumReasons reason;
        /// <summary>
        /// Only defaultHeight and density feed CalculateScale, as the reference pixel height and
        /// reference density.
        /// </summary>
        float defaultWidth = 818, defaultHeight = 1792;
        float density = 2;

        public GoPremiumPopup()
        {
            InitializeComponent();
            lstContent.ItemsSource = GoPremiumReasonsExtensions.GoPremiumHelper.GoPremiumContent;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!PaymentModel.Instance.PricesLoaded)
            {
                PopupManager.PushModalAsync(new LoadingPopupPage("Fetching prices..."));
            }
        }

        /// <summary>
        /// The formula reduces to Content.Height * density / defaultHeight, so device density
        /// cancels out: a Content.Height of 448 at density 3 gives 1344 / 1792 = 0.75, then 0.75 *
        /// 2 / 3 = 0.5.
        /// </summary>
        void CalculateScale()
        {
            DisplayInfo info = DeviceDisplay.MainDisplayInfo;
            var realHeight = Content.Height * info.Density;
            var scaleY = realHeight / defaultHeight;
            var finalScale = scaleY * density / info.Density;
            holder.Scale = finalScale;
        }

        /// <summary>
        /// Chaining to this() binds the reason list before the payment items are handled.
        /// </summary>
        public GoPremiumPopup(List<PaymentItem> paymentItems, GoPremiumReasons reason) : this()
        {
            this.reason = reason;
            if (PaymentModel.Instance.PricesLoaded)
            {
                SetupPaymentItems(paymentItems);
                BtnCancel.IsEnabled = true;
            }
            else
            {
                grpPaymentItems.Opacity = 0;
                PaymentModel.Instance.OnPricesLoaded += OnPricesLoaded;
                PaymentModel.Instance.OnPricesLoadedFailed += OnPricesLoadedFailed;
                // Cancel stays disabled until one of the two price handlers runs.
                BtnCancel.IsEnabled = false;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            CalculateScale();
        }

        void OnPricesLoadedFailed()
        {
            // Pops the top modal, the loading popup pushed in OnAppearing, and detaches both
            // handlers so neither outcome fires again.
            PopupManager.PopModalAsync(true);
            PaymentModel.Instance.OnPricesLoadedFailed -= OnPricesLoadedFailed;
            PaymentModel.Instance.OnPricesLoaded -= OnPricesLoaded;
            BtnCancel.IsEnabled = true;
        }

        void OnPricesLoaded(List<PaymentItem> paymentItems)
        {
            PopupManager.PopModalAsync(true);
            PaymentModel.Instance.OnPricesLoaded -= OnPricesLoaded;
            PaymentModel.Instance.OnPricesLoadedFailed -= OnPricesLoadedFailed;
            SetupPaymentItems(paymentItems);
            BtnCancel.IsEnabled = true;
        }

        /// <summary>
        /// Requires at least three items, in the order left, best offer, right; a shorter list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        void SetupPaymentItems(List<PaymentItem> paymentItems)
        {
            leftPayment.Item = paymentItems[0];
            bestOfferPayment.Item = paymentItems[1];
            rightPayment.Item = paymentItems[2];
            grpPaymentItems.Opacity = 1;
        }

        public void BuyItemHandler(object sender, EventArgs e)
        {
            IPaymentItemView button = sender as IPaymentItemView;
            // Only a successful purchase acts: a canceled or failed purchase leaves the popup
            // open.
            PaymentModel.Instance.Buy(button.Item, (succeeded, canceled) => {
                if (succeeded)
                {
                    if (PaymentModel.Instance.ShouldShowThankYouPopup)
                    {
                        PopupManager.PushModalAsync(new ThankYouPopup());
                        // Tells the model the thank-you popup was shown, right after pushing it.
                        PaymentModel.Instance.OnThankYouPopupShown();
                    }
                    PopupManager.RemovePageAsync(this, true);
                }
            });
        }

        public async void OnBtnCancelClicked(object sender, EventArgs e)
        {
            AnalyticsTracker.SendEvent("GoPremiumPopupNotNowClicked");
            AnimationUtils.ButtonClickAnimation(sender as View);
            // The click is logged and the button animated before the popup is removed.
            await PopupManager.RemovePageAsync(this, true);
        }

        public async void OnTermsOfServiceClicked(object sender, EventArgs e)
        {
            // The URL comes from dynamic settings; the Uri constructor throws on a malformed
            // string before anything is launched or tracked.
            await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.termsOfServiceUrl));
            Scripts.Utilities.Analytics.UserActionTracker.ClickedOnTermsOfService();
        }
        public async void OnPrivacyPoliceClicked(object sender, EventArgs eventArgs)
        {
            await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.privacyPoliceUrl));
            Scripts.Utilities.Analytics.UserActionTracker.ClickedOnPrivacyPolicy();
        }
    }
}
