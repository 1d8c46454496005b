/*
 * Shows a modal popup where the user picks one of the loaded payment items and buys it. The
 * constructor builds one option renderer per item, selects the preselected item or else the first,
 * and hooks each renderer's tap event. A tap moves the single selection and relabels the subscribe
 * button. Subscribe disables the button and starts a purchase. Its callback either shows a
 * thank-you popup, logs analytics and closes this popup and any open conversion popup, or
 * re-enables the button.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.Popups.Payments.NewPayment.Renderers;
using QuoteTest.Components.ReflectPrinciplesApp.Popups.Animations;
using QuoteTest.Components.Utilities;

using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace QuoteTest.Components.Popups.Payments.NewPayment
{
    public partial class PaymentBillingOptionsPopup : RPopup
    {
        private PaymentItem selected;
        private GoPremiumReason reason;

        public PaymentBillingOptionsPopup(PaymentItem preselected, GoPremiumReason reason)
        {
            InitializeComponent();

            this.reason = reason;

            // If prices aren't loaded or the list is empty, no renderers are built and selected
            // stays null.
            if(PaymentModel.Instance.PricesLoaded && !PaymentModel.Instance.PaymentItems.IsNullOrEmpty())
            {
                var renderers = new System.Collections.Generic.List<PaymentOptionRenderer>();
                foreach(PaymentItem paymentItem in PaymentModel.Instance.PaymentItems)
                {
                    var renderer = new PaymentOptionRenderer { BindingContext = paymentItem };

                    // Matching is by Id, so preselected must be non-null whenever items exist.
                    if(paymentItem.Id.Equals(preselected.Id))
                    {
                        renderer.Select();
                        selected = preselected;
                    }

                    renderer.OnTappedCallback += OnTapedCallback;
                    renderers.Add(renderer);
                }

                // When no item's Id matched, the first renderer is chosen. The guard above ensures
                // the list has at least one entry.
                if(selected == null)
                {
                    renderers[0].Select();
                    selected = renderers[0].BindingContext as PaymentItem;
                }

                OptionsHolder.Children.AddHorizontal(renderers);
                UpdateSubscribeButton();
            }
        }

        public static Task Show(PaymentItem preselected, GoPremiumReason reason)
        {
            return PopupManager.PushModalAsync(new PaymentBillingOptionsPopup(preselected, reason), true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the design width and at the height divided by scale, then
            // MainHolder is scaled back up. For example, with scale 2 and height 800, layout
            // height is 400.
            double scale = ViewUtility.CalculateScaleForWidth(width);

            if(Device.RuntimePlatform == Device.iOS)
            {
                // For example, with insets of top 44 and bottom 34 and a height of 812, y moves
                // down 44 and height becomes 734.
                Thickness safeAreaInsets = On<iOS>().SafeAreaInsets();

                y += safeAreaInsets.Top;
                height -= safeAreaInsets.Bottom + safeAreaInsets.Top;
            }

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            MainHolder.Scale = scale;
        }

        private void OnTapedCallback(object sender, PaymentItem paymentItem)
        {
            selected = paymentItem;

            // Clearing every renderer before selecting the sender keeps exactly one option marked.
            foreach(View view in OptionsHolder.Children)
            {
                if(view is PaymentOptionRenderer renderer)
                {
                    renderer.Deselect();
                }
            }

            if(sender is PaymentOptionRenderer panelRenderer)
            {
                panelRenderer.Select();
            }

            UpdateSubscribeButton();
        }

        private void UpdateSubscribeButton()
        {
            // Yearly is tested first, so an item flagged both yearly and monthly gets the annual
            // label.
            if(selected.IsYearly)
            {
                BtnSubscribe.Text = "SUBSCRIBE ANNUALLY";
            }
            else if(selected.IsMonthly)
            {
                BtnSubscribe.Text = "SUBSCRIBE MONTHLY";
            }
            else
            {
                BtnSubscribe.Text = "SUBSCRIBE";
            }
        }

        public override void OnClose()
        {
            base.OnClose();

            foreach(View view in OptionsHolder.Children)
            {
                if(view is PaymentOptionRenderer renderer)
                {
                    // Detaches the handlers so the renderers no longer call back into this closed
                    // popup.
                    renderer.OnTappedCallback -= OnTapedCallback;
                }
            }
        }

        private void BtnSubscribe_OnClicked(object sender, EventArgs e)
        {
            // Disabling the button blocks a second Buy while one is pending. It is re-enabled only
            // when the purchase fails or is canceled.
            BtnSubscribe.IsEnabled = false;
            PaymentModel.Instance.Buy(selected, OnPaymentServiceResponse);
        }

        private async void OnPaymentServiceResponse(bool succeeded, bool canceled)
        {
            if(succeeded)
            {
                if(PaymentModel.Instance.ShouldShowThankYouPopup)
                {
                    // The thank-you popup is awaited before the model records that it was shown.
                    await PopupManager.PushModalAsync(new ThankYouPopup(), true);
                    PaymentModel.Instance.OnThankYouPopupShown();
                }

                AnalyticsTracker.SendEvent("UserBought", "productId", selected?.Id, "reason", reason.ToString());

                // Closes the conversion popup if one is open, then this popup.
                PopupManager.FindOpenedPopup<PaymentConversionPopup>()?.Close(false);
                Close(false);
            }
            else
            {
                BtnSubscribe.IsEnabled = true;
            }
        }
    }
}
