/*
 * Shows a modal popup that offers a premium subscription, either as a free trial or as the
 * favourite paid option. The static Show methods build the popup and push it through PopupManager.
 * The constructor fills the benefit list from the payment settings and picks the payment item. The
 * subscribe button passes that item and the stored reason on to PaymentSubscriptionPopup. The
 * layout code fits a fixed design width to the screen by scaling.
 */
using System;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Payments;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Components.Popups.Payments.NewPayment.Renderers;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities;
using System.Collections.Generic;
using Rg.Plugins.Popup.Enums;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments.NewPayment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentConversionPopup : RPopup
    {
        bool isTrial;
        GoPremiumReason reason;
        PaymentItem paymentItem;

        /// <summary>
        /// isTrial is assigned before UpdateView runs, because UpdateView reads it to pick the
        /// trial or favourite option.
        /// </summary>
        public PaymentConversionPopup(bool isTrial, GoPremiumReason reason)
        {
            InitializeComponent();
            this.reason = reason;
            this.isTrial = isTrial;

            Title.Text = $"Become the person you want to be. Try the best of LiveBy";

            UpdateView();
        }

        /// <summary>
        /// A trial is never forced when no trial option exists; it is always forced for logged-out
        /// users; otherwise it is offered only if the user's feature status shows they were not
        /// premium before.
        /// </summary>
        public static Task ShowWithTrialPriority(GoPremiumReason reason)
        {
            if (PaymentModel.Instance.GetTrialOption() == null)
                return Show(false, reason);
            
            if (!LoginModel.Instance.IsLoggedIn)
                return Show(true, reason);

            return Show(!UserModel.Instance.FeatureStatus.wasPremium, reason);
        }

        public static Task Show(bool forceTrial, GoPremiumReason reason)
        {
            var popupView = new PaymentConversionPopup(forceTrial, reason);
            return PopupManager.PushModalAsync(popupView, true);
        }

        async void OnCloseButtonClicked(object sender, EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
        }

        void UpdateBenefits()
        {
            var paymentBenefitRenderers = new List<PaymentBenefitRenderer>();

            // Clearing both children and row definitions lets repeated calls rebuild the list
            // instead of appending rows to the old ones.
            BenefitHolder.Children.Clear();
            BenefitHolder.RowDefinitions.Clear();
            
            foreach (string benefit in AppMechanics.Instance.paymentSettings.Benefits)
            {
                var renderer = new PaymentBenefitRenderer();
                renderer.BindingContext = benefit;
                paymentBenefitRenderers.Add(renderer);
            }
            
            BenefitHolder.Children.AddVertical(paymentBenefitRenderers);
        }

        void UpdateView()
        {
            UpdateBenefits();

            if(isTrial)
            {
                paymentItem = PaymentModel.Instance.GetTrialOption();
            }
            else
            {
                paymentItem = PaymentModel.Instance.GetFavouriteOption();
            }

            // With no matching payment item the button keeps its XAML text and is disabled, so the
            // subscribe handler is not reached with a null item.
            if (paymentItem != null)
            {
                if (isTrial)
                {
                    BtnSubscribe.Text = "START FREE TRIAL";
                }
                else
                {
                    BtnSubscribe.Text = "SUBSCRIBE";
                }
            }
            else
            {
                BtnSubscribe.IsEnabled = false;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // For example, if the scale is 0.5 and the height is 800, the base layout uses
            // MadeForWidth by 1600, and MainHolder is then scaled by 0.5 to fit.
            var scale = ViewUtility.CalculateScaleForWidth(width);
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the top inset moves the origin down and both insets shrink the height
                // before it is divided by the scale.
                var safeArea = On<iOS>().SafeAreaInsets();
                y += safeArea.Top;
                height -= (safeArea.Bottom + safeArea.Top);
            }
            
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height/scale);
            MainHolder.Scale = scale;
        }

        public async void OnTermsOfServiceClicked(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.termsOfServiceUrl));
            // The click is tracked only after the launcher task completes.
            UserActionTracker.ClickedOnTermsOfService();
        }

        public async void OnPrivacyPoliceClicked(object sender, EventArgs eventArgs)
        {
            await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.privacyPoliceUrl));
            UserActionTracker.ClickedOnPrivacyPolicy();
        }

        async void BtnSubscribe_Clicked(object sender, EventArgs e)
        {
            await PaymentSubscriptionPopup.Show(paymentItem, reason);
        }
    }
}
