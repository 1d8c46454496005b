/*
 * Singleton that sits between the app and the platform payment provider found through
 * DependencyService. Initialize subscribes handlers to the provider's events, then starts it.
 * Price requests, purchases and restores go out through the provider, and its events come back
 * through the handlers, which update user status, show toasts, log analytics and notify listeners.
 * Buy stores one callback that later purchase outcomes report to as (succeeded, cancelled). Once
 * prices arrive, the loaded items can be queried for the favourite or trial option.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Scripts.Messages.AppMechanics;
using static QuoteTest.Scripts.Messages.Payments.ApplePayments;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Payments
{
    public class PaymentModel
    {
        private PaymentModel() { }

        public static PaymentModel Instance = new PaymentModel();

        public List<PaymentItem> PaymentItems { get; private set; }
        public bool PricesLoaded { get; private set; }

        public const string ThankYouPopupShownPrefsKey = "ThankYouPopupShownPrefsKey";

        /// <summary>
        /// Stays null when no provider is registered. OnLogin, OnLogout, RequestPrices and
        /// FinishUnprocessedTransactions allow for that, but Buy and RestorePurchases call it
        /// directly and need a successful Initialize first.
        /// </summary>
        private IPaymentProvider paymentProvider;
        /// <summary>
        /// Only one slot: each Buy replaces it, and it is not cleared after it fires, so any later
        /// outcome event, such as a restore success, calls the last Buy's callback again.
        /// </summary>
        private Action<bool, bool> buyCallback;

        public Action<List<PaymentItem>> OnPricesLoaded;
        public Action OnPricesLoadedFailed;

        public bool BoughtInThisSessionButNotProcessed;

        public void Initialize()
        {
            AnalyticsTracker.SendEvent("Debug", "message", "PaymentModel.Initialize()");
            paymentProvider = DependencyService.Get<IPaymentProvider>();
            if (paymentProvider == null)
            {
                return;
            }

            BoughtInThisSessionButNotProcessed = false;

            // Handlers attach before the provider's Initialize runs, so events it raises while
            // starting are already received.
            paymentProvider.PricesReceived += PriceReceivedHandler;
            paymentProvider.PurchasSucceeded += PurchasSucceededHandler;
            paymentProvider.PurchaseFailed += PurchaseFailedHandler;
            paymentProvider.RequestFailed += RequestFailedHandler;
            paymentProvider.TransactionCanceled += TransactionCanceledHandler;
            paymentProvider.PurchasSucceededButNotProcessed += PurchasSucceededButNotProcessedHandler;

            paymentProvider.Initialize();
        }

        public bool ShouldShowThankYouPopup => PlayerPrefsUtil.HasKey(ThankYouPopupShownPrefsKey) == false;

        public void OnThankYouPopupShown()
        {
            PlayerPrefsUtil.AddBool(ThankYouPopupShownPrefsKey, true);
        }

        public void OnLogin()
        {
            paymentProvider?.OnLogin();
        }

        public void OnLogout()
        {
            paymentProvider?.OnLogout();
        }

        public void Buy(PaymentItem item, Action<bool, bool> callback)
        {
            buyCallback = callback;
            paymentProvider.Buy(item);
            AnalyticsTracker.SendEvent("StartPurchase", "productId", item?.Id);
        }

        public void RestorePurchases()
        {
            paymentProvider.RestorePurchases();
            AnalyticsTracker.SendEvent("RestorePurchases");
        }

        public void RequestPrices(List<PaymentItem> paymentItems)
        {
            paymentProvider?.RequestPrices(paymentItems);
        }

        ~PaymentModel()
        {
            // Detaches every handler attached in Initialize, so the provider keeps no references
            // to this instance's methods.
            buyCallback = null;

            if (paymentProvider == null)
            {
                return;
            }

            paymentProvider.PricesReceived -= PriceReceivedHandler;
            paymentProvider.PurchasSucceeded -= PurchasSucceededHandler;
            paymentProvider.PurchaseFailed -= PurchaseFailedHandler;
            paymentProvider.RequestFailed -= RequestFailedHandler;
            paymentProvider.TransactionCanceled -= TransactionCanceledHandler;
            paymentProvider.PurchasSucceededButNotProcessed -= PurchasSucceededButNotProcessedHandler;
        }

        private void RequestFailedHandler()
        {
            OnPricesLoadedFailed?.Invoke();
            AnalyticsTracker.SendEvent("PaymentPriceLoadFailed");
        }

        private void PurchaseFailedHandler(string error)
        {
            AnalyticsTracker.SendEvent("PurchaseFailed", "error", error);
            PopupManager.PushModalAsync(Toast.Alert(error, null), true);
            // A failure reports (false, false); a cancel reports (false, true), so callers can
            // tell a user cancel from an error.
            buyCallback?.Invoke(false, false);
        }

        private void TransactionCanceledHandler()
        {
            buyCallback?.Invoke(false, true);
            AnalyticsTracker.SendEvent("PurchaseCancelled");
        }

        public void FinishUnprocessedTransactions()
        {
            paymentProvider?.FinishUnprocessedTransactions();
        }

        private void PurchasSucceededHandler(PurchasedSubscriptionResponse response)
        {
            // Premium state is read before the update, so the restore toast appears only when a
            // restore changes the user from non-premium to premium, not for users already premium.
            bool wasPremium = UserModel.Instance.FeatureStatus.premium;
            UserModel.Instance.UpdateFeatureStatus(response.featureStatus);
            // The callback runs after the status update, so it sees the new feature status.
            buyCallback?.Invoke(true, false);

            if (!wasPremium && response.isRestored && UserModel.Instance.FeatureStatus.premium)
            {
                PopupManager.PushModalAsync(Toast.Success("Subscription successfully restored...", null), true);
            }

            AnalyticsTracker.SendEvent("PurchaseSuccess");
        }

        private void PriceReceivedHandler()
        {
            // Set before the listeners run, so they can already rely on PricesLoaded and the
            // stored list.
            PricesLoaded = true;
            PaymentItems = paymentProvider.GetPaymentItems();
            OnPricesLoaded?.Invoke(PaymentItems);
            AnalyticsTracker.SendEvent("PaymentPricesLoaded");
        }

        /// <summary>
        /// Returns the first item flagged as favourite, or null when prices are not loaded, the
        /// list fails the IsNullOrEmpty check, or no item is flagged.
        /// </summary>
        public PaymentItem GetFavouriteOption()
        {
            if (!PricesLoaded)
            {
                return null;
            }

            if (PaymentItems.IsNullOrEmpty())
            {
                return null;
            }

            for (int i = 0; i < PaymentItems.Count; i++)
            {
                var item = PaymentItems[i];
                if (item.IsFavouriteOption)
                {
                    return item;
                }
            }
            return null;
        }

        public PaymentItem GetTrialOption()
        {
            if (!PricesLoaded)
            {
                return null;
            }

            if (PaymentItems.IsNullOrEmpty())
            {
                return null;
            }

            List<PaymentItem> trialOptions = new List<PaymentItem>();

            for (int i = 0; i < PaymentItems.Count; i++)
            {
                var item = PaymentItems[i];
                if (item.IsTrial)
                {
                    trialOptions.Add(item);
                }
            }

            // A single trial is returned as it is. Among several, the favourite wins, else the
            // first: trials A and B with B favourite give B, and with neither favourite give A.
            if (trialOptions.Count == 1)
            {
                return trialOptions[0];
            }
            else if (trialOptions.Count > 1)
            {
                var favourite = trialOptions.Find(p => p.IsFavouriteOption);
                if (favourite != null)
                {
                    return favourite;
                }
                return trialOptions[0];
            }
            return null;
        }

        private void PurchasSucceededButNotProcessedHandler()
        {
            // Reported to the buyer as success (true, false), the same as a processed purchase;
            // only this flag tells the two apart.
            BoughtInThisSessionButNotProcessed = true;
            buyCallback?.Invoke(true, false);

            AnalyticsTracker.SendEvent("PurchaseSuccessButNotProcessed");
        }
    }
}
