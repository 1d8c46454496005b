/*
 * Shows one preselected subscription item with its price and a subscribe button, and runs its
 * purchase through PaymentModel. Pressing subscribe disables the button and calls Buy with
 * OnPaymentServiceResponse as the callback. On success the callback may show a thank-you popup,
 * sends an analytics event, then closes any open PaymentConversionPopup and this popup. On failure
 * it re-enables the button. A swipe closes the popup, and the billing-options link opens
 * PaymentBillingOptionsPopup and then closes this one.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Rg.Plugins.Popup.Pages;
using QuoteTest.Components.ReflectPrinciplesApp.Popups.Animations;
using QuoteTest.Components.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments.NewPayment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentSubscriptionPopup : RPopup
    {
        private PaymentItem preselectedPaymentItem;
        private readonly GoPremiumReason reason;
        
        public static Task Show(PaymentItem preselectedPaymentItem, GoPremiumReason reason)
        {
            return PopupManager.PushModalAsync(new PaymentSubscriptionPopup(preselectedPaymentItem, reason));
        }
        
        public PaymentSubscriptionPopup(PaymentItem preselectedPaymentItem, GoPremiumReason reason)
        {
            InitializeComponent();
            this.reason = reason;
            this.preselectedPaymentItem = preselectedPaymentItem;
            UpdateView();
        }

        private void UpdateView()
        {
            // For example, Price "$4.99" with Duration "Month" gives "$4.99 per month"; a trial
            // adds TrialDuration and " free then, " before the price and uses "/month".
            if (preselectedPaymentItem.IsTrial)
            {
                PriceLabel.Text =
                    preselectedPaymentItem.TrialDuration
                    + " free then, "
                    + preselectedPaymentItem.Price
                    + "/" + preselectedPaymentItem.Duration.ToLowerInvariant();
            }
            else
            {
                PriceLabel.Text =
                    preselectedPaymentItem.Price
                    + " per " + preselectedPaymentItem.Duration.ToLowerInvariant();
            }

            // The link shows only when the model holds at least two items; a null or empty list
            // hides it.
            MoreBillingOptionsHolder.IsVisible = !PaymentModel.Instance.PaymentItems.IsNullOrEmpty()
                                                 && PaymentModel.Instance.PaymentItems.Count > 1;
        }
        
        private void SwipeGestureRecognizer_OnSwiped(object sender, SwipedEventArgs e)
        {
            Close(true);
        }
        
        /// <summary>
        /// Children are laid out at the fixed design width MadeForWidth, then MainContent is scaled
        /// by a factor computed from the real width.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainContent.Scale = scale;
        }
        
        private async void OnMoreBillingsOptionsClicked(object sender, EventArgs e)
        {
            // This popup closes only after the options popup's Show task completes.
            await PaymentBillingOptionsPopup.Show(preselectedPaymentItem, reason);
            Close(true);
        }
        
        /// <summary>
        /// The canceled flag is not read, so a cancellation is handled like a failure and only
        /// re-enables the button.
        /// </summary>
        private async void OnPaymentServiceResponse(bool succeeded, bool canceled)
        {
            if (succeeded)
            {
                if (PaymentModel.Instance.ShouldShowThankYouPopup)
                {
                    await PopupManager.PushModalAsync(new ThankYouPopup());
                    PaymentModel.Instance.OnThankYouPopupShown();
                }
                
                AnalyticsTracker.SendEvent("UserBought", "productId", preselectedPaymentItem?.Id, "reason", reason.ToString());
                
                PopupManager.FindOpenedPopup<PaymentConversionPopup>()?.Close(false);
                Close(false);
            }
            else
            {
                BtnSubscribe.IsEnabled = true;
            }
        }
        
        private void BtnSubscribe_OnClicked(object sender, EventArgs e)
        {
            // Disabling the button before Buy stops repeated taps from starting a second purchase.
            BtnSubscribe.IsEnabled = false;
            PaymentModel.Instance.Buy(preselectedPaymentItem, OnPaymentServiceResponse);
        }
    }
}
