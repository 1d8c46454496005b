/*
 * Drives the premium purchase flow through a simulated phone and the in-app billing store that the
 * tests can fill or clear. Both tests reach the subscription popup through Subscribe, which starts
 * from a feature check that a non-premium user fails. The outcome depends on whether the store
 * holds a recorded purchase. With none, the purchase never finishes and Restore Purchase grants
 * nothing. With "premium.yearly" recorded, the app turns premium, and a restart on the same data
 * folder reads premium back from the login. Purchases are cleared in a finally block, so a failed
 * assertion does not leave one recorded for the next test.
 */
using Plugin.InAppBilling;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Payments;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Popups.Settings;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using Xunit;

namespace QuoteTest.Tests
{
    [Collection("app")]
    public class PremiumTests
    {
        /// <summary>
        /// A locked feature offers premium; Subscribe, then Complete purchase at the price the store gave.
        /// </summary>
        static void Subscribe(QuoteTestDevice.Phone phone)
        {
            // Asking for SkipDay with the LockedFeature reason returns false for a non-premium
            // user, and the popup awaited next is the conversion offer; .Result blocks until the
            // check has finished.
            Assert.False(ProgressionUtil.CanUseFeature(FeatureId.SkipDay, GoPremiumReason.LockedFeature).Result);
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<PaymentConversionPopup>() != null));
            phone.Tap("SUBSCRIBE");
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<PaymentSubscriptionPopup>() != null));
            // The price line is rendered from the store's product data, so the subscription popup
            // must have loaded it before Complete purchase is tapped.
            Assert.Contains("$29.99 per 1 year", phone.Screen());
            phone.Tap("COMPLETE PURCHASE");
        }

        [Fact]
        public void UnpaidSubscribeEndsCancelledAndRestoreFindsNothing()
        {
            // With no purchase in the store, Complete purchase cannot succeed, which is the case
            // this test checks.
            CrossInAppBilling.ClearPurchases();
            var phone = AppHarness.StartUnderTutorial();

            Subscribe(phone);
            // Gives a late purchase result a second to arrive before the popup's state is read.
            phone.Wait(1);
            var popup = PopupManager.FindOpenedPopup<PaymentSubscriptionPopup>();
            // The subscribe button stays enabled and no ThankYouPopup appears: the popup is left
            // ready for another attempt.
            Assert.True(((Xamarin.Forms.Button)popup.FindByName("BtnSubscribe")).IsEnabled);
            Assert.Null(PopupManager.FindOpenedPopup<ThankYouPopup>());

            // The task is discarded so the test can tap inside the settings popup while it is
            // still being pushed.
            _ = PopupManager.PushModalAsync(new SettingsPopup());
            Assert.StartsWith("tapped", phone.Tap("Restore Purchase"));
            // The loading popup closing marks the end of the restore request; only after that are
            // the feature flags meaningful.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<LoadingPopupPage>() == null));
            Assert.False(UserModel.Instance.FeatureStatus.premium);
            Assert.False(ProgressionUtil.IsFeatureUnlocked(FeatureId.SkipDay));
            phone.Quit();
        }

        [Fact]
        public void RecordedPurchaseIsValidatedByTheServerAndOpensTheGates()
        {
            // A fresh folder holds this user's stored state, so the restart at the end logs the
            // same user back in.
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.StartUnderTutorial(data);
            Assert.Contains("#UpgradeButton", phone.Screen());
            // Recorded before Subscribe so that Complete purchase finds it; the finally block
            // removes it even if an assertion fails.
            CrossInAppBilling.RecordPurchase("premium.yearly");
            try
            {
                Subscribe(phone);
                Assert.True(AppHarness.WaitFor(phone, () => UserModel.Instance.FeatureStatus.premium));
                Assert.True(UserModel.Instance.FeatureStatus.unlockedAll);
                Assert.True(ProgressionUtil.IsFeatureUnlocked(FeatureId.SkipDay));
                Assert.NotNull(PopupManager.FindOpenedPopup<ThankYouPopup>());
                // Both payment popups close and the header's Upgrade button goes.
                Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<PaymentConversionPopup>() == null));
                Assert.DoesNotContain("#UpgradeButton", phone.Screen());
            }
            finally
            {
                CrossInAppBilling.ClearPurchases();
            }
            // This status object is kept so that the wait after the restart can tell when the
            // login has replaced it.
            var granted = UserModel.Instance.FeatureStatus;
            phone.Quit();

            // The server recorded the purchase: the next login reports premium.
            phone = AppHarness.Start(data);
            // The comparison is by reference: it passes once a new FeatureStatus has been loaded,
            // not when a field changes.
            Assert.True(AppHarness.WaitFor(phone, () => UserModel.Instance.FeatureStatus != granted));
            Assert.True(UserModel.Instance.FeatureStatus.premium);
            // The product id reported by the server matches the one recorded in the store above.
            Assert.Equal("premium.yearly", UserModel.Instance.FeatureStatus.selectedProductId);
            phone.Quit();
        }
    }
}
