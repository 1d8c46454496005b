/*
 * Handles Google Play subscription purchases through the CrossInAppBilling plugin. It loads store
 * prices, starts purchases, sends each purchase token to the main server for validation, then
 * acknowledges the purchase in the store, and it reports every outcome through the Action
 * callbacks. Purchases made while CanProcessTransactions is false are queued in
 * unprocessedPurchases and validated once OnLogin sets the flag. RequestPrices fills paymentItems,
 * which GetPaymentItems returns and ValidatePurchase searches when tracking a completed purchase.
 * Buy and RequestPrices connect to billing and disconnect in a finally block. ValidatePurchase
 * receives the caller's billing instance and reconnects before acknowledging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuoteTest.Components.Popups;
using QuoteTest.Scripts.Communication;
using static QuoteTest.Scripts.Messages.Payments.AndroidPayments;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace QuoteTest.Droid.Scripts.Payments
{
    public class AndroidPaymentProvider : IPaymentProvider
    {
        /// <summary>
        /// Holds purchases completed while CanProcessTransactions was false.
        /// ProcessNonFinishedTransactionsAsync drains it and Initialize empties it.
        /// </summary>
        private List<InAppBillingPurchase> unprocessedPurchases = new List<InAppBillingPurchase>();
        /// <summary>
        /// Built by RequestPrices from the store's answer and sorted by Order. It stays null until
        /// RequestPrices reaches the store query.
        /// </summary>
        private List<PaymentItem> paymentItems;

        /// <summary>
        /// Each callback is invoked with ?., so one that is not set is skipped.
        /// </summary>
        public Action PricesReceived { get; set; }
        /// <summary>
        /// Carries the server's validation response, whose type is shared with the Apple payment
        /// messages.
        /// </summary>
        public Action<QuoteTest.Scripts.Messages.Payments.ApplePayments.PurchasedSubscriptionResponse> PurchasSucceeded { get; set; }
        public Action<string> PurchaseFailed { get; set; }
        public Action RequestFailed { get; set; }
        public Action TransactionCanceled { get; set; }
        public Action PurchasSucceededButNotProcessed { get; set; }
        /// <summary>
        /// OnLogin sets this flag and OnLogout clears it. Buy uses it to choose between validating
        /// now and queuing for later.
        /// </summary>
        public bool CanProcessTransactions;

        //-------------------------------------------
        public async void Buy(PaymentItem item)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    PurchaseFailed?.Invoke("We are unable to connect to Google Play, please try later!");
                    return;
                }

                // A null result is treated as the user backing out, not as an error.
                var purchase = await billing.PurchaseAsync(item.Id, ItemType.Subscription);
                if (purchase == null)
                {
                    TransactionCanceled?.Invoke();
                    return;
                }

                // Without a processing user the purchase is only queued and reported through
                // PurchasSucceededButNotProcessed.
                if (CanProcessTransactions)
                    ValidatePurchase(purchase, billing);
                else
                    AddToPurchaseToValidateLater(purchase);

                
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Stays empty for UserCancelled, so no failure message is shown. The cancel
                // callback fires further down instead.
                string message = string.Empty;
                switch (purchaseEx.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:
                        message = "Currently the app store seems to be unavailble. Try again later.";
                        break;
                    case PurchaseError.BillingUnavailable:
                        message = "Billing seems to be unavailable, please try again later.";
                        break;
                    case PurchaseError.PaymentInvalid:
                        message = "Payment seems to be invalid, please try again.";
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        message = "Payment does not seem to be enabled/allowed, please try again.";
                        break;
                    case PurchaseError.UserCancelled:
                        //do nothing, but callback to trigger loading
                        break;
                    default:
                        message = "We are unable to connect to Google Play, please try later!";
                        break;
                }

                if (!string.IsNullOrEmpty(message))
                    PurchaseFailed?.Invoke(message);
                
                // Sent for every billing error, cancellation included, with the error name as its
                // value.
                AnalyticsTracker.SendEvent("AndroidPurchaseFailed", "errorCode", purchaseEx.PurchaseError.ToString());
                if (purchaseEx.PurchaseError == PurchaseError.UserCancelled)
                    TransactionCanceled?.Invoke();
            }
            catch (Exception ex)
            {
                PurchaseFailed?.Invoke("We are unable to connect to Google Play, please try later!");
                AnalyticsTracker.SendEvent("AndroidPurchaseFailed", "exception", ex.Message);
            }
            finally
            {
                // Runs on every path, including the early returns. The ValidatePurchase call above
                // is not awaited, so it may still be waiting on the server when billing is
                // disconnected here.
                await billing.DisconnectAsync();
            }
        }

        //-------------------------------------------
        private async void ValidatePurchase(InAppBillingPurchase purchase, IInAppBilling billing)
        {
            // Send To Server!
            var request = new PurchaseProductRequest();
            // The server receives the package name and the purchase's product id and token. Only a
            // non-null response whose status equals 1 counts as success. Anything else reports
            // "Failed to validate purchase on server!".
            request.packageName = AppInfo.PackageName;
            request.productId = purchase.ProductId;
            request.purchaseToken = purchase.PurchaseToken;

            var response = await RestService.Instance.SendRequestToMainServer<QuoteTest.Scripts.Messages.Payments.ApplePayments.PurchasedSubscriptionResponse>(PurchaseProductRequest.Url, request);
            if (response != null && response.status == 1)
            {
                try
                {
                    // A null IsAcknowledged is treated as not acknowledged. Only purchases in the
                    // Purchased state are finalized.
                    if (!purchase.IsAcknowledged.HasValue || !purchase.IsAcknowledged.Value)
                    {
                        if (purchase.State == PurchaseState.Purchased)
                        {
                            // Reconnects because the caller may have disconnected while the server
                            // request was pending.
                            await billing.ConnectAsync(true);
                            billing.FinalizePurchaseAsync(purchase.PurchaseToken);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Acknowledgement errors are only logged. Success is still reported below,
                    // because the server has already accepted the purchase.
                    AnalyticsTracker.TrackError(ex);
                    AnalyticsTracker.SendEvent("PurchaseFailed", "error", ex.Message);
                }

                PurchasSucceeded?.Invoke(response);
                
                //track purchase
                var paymentItem = paymentItems.Find(p => p.Id == purchase.ProductId);
                // Tracking is skipped when the product is not among the priced items.
                if (paymentItem != null)
                    AnalyticsTracker.TrackBuyItem(paymentItem);
            }
            else
            {
                PurchaseFailed?.Invoke("Failed to validate purchase on server!");
            }
        }

        //-------------------------------------------
        private void AddToPurchaseToValidateLater(InAppBillingPurchase purchase)
        {
            // Queued until OnLogin. The callback lets the UI react even though nothing was
            // validated yet.
            unprocessedPurchases.Add(purchase);
            PurchasSucceededButNotProcessed?.Invoke();
        }

        //-------------------------------------------
        private async void ProcessNonFinishedTransactionsAsync()
        {
            // Returns with nothing to do on an empty queue.
            if (unprocessedPurchases == null || unprocessedPurchases.Count == 0)
                return;
            
            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                // On a failed connection the queue is kept, so a later OnLogin can retry.
                if (!connected)
                    return;

                foreach (var p in unprocessedPurchases)
                {
                    // Each validation is started without waiting, so all run at once. The list can
                    // be cleared below while they are still pending, because each call already
                    // holds its own purchase.
                    ValidatePurchase(p, billing);
                }

                unprocessedPurchases.Clear();

                await billing.DisconnectAsync();
            }
            catch (Exception ex)
            {
                // An exception thrown before Clear leaves the queue intact.
                AnalyticsTracker.TrackError(ex);
            }
            
        }

        //-------------------------------------------
        public List<PaymentItem> GetPaymentItems()
        {
            // Returns null until RequestPrices has queried the store.
            return paymentItems;
        }

        //-------------------------------------------
        public void Initialize()
        {
            // Discards any queued, unvalidated purchases.
            unprocessedPurchases.Clear();
        }

        //-------------------------------------------
        public void OnLogin()
        {
            CanProcessTransactions = true;
            // The flag is set first, so queued purchases are validated rather than requeued.
            ProcessNonFinishedTransactionsAsync();
        }

        //-------------------------------------------
        public void OnLogout()
        {
            // Purchases made after this point are queued again.
            CanProcessTransactions = false;
        }

        //-------------------------------------------
        public async void RequestPrices(List<PaymentItem> products)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var productIds = products.ConvertAll(item => item.Id).ToArray();

                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    RequestFailed?.Invoke();
                    return;
                }

                // Only subscription products are queried.
                var storeProducts = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);

                paymentItems = new List<PaymentItem>();

                foreach (InAppBillingProduct item in storeProducts)
                {
                    // Matches the store result back to the caller's item by id and updates that
                    // object in place. If no item matches, product is null and Update throws,
                    // which the general catch reports through RequestFailed.
                    var product = products.Find(i => i.Id.Equals(item.ProductId));
                    // MicrosPrice is in millionths of the currency unit. For example, 4990000 /
                    // 1000000 gives 4.99.
                    product.Update(item.LocalizedPrice, item.Description, item.CurrencyCode, item.MicrosPrice / 1000000d);
                    paymentItems.Add(product);
                }

                // Ascending Order, so the lowest Order comes first.
                paymentItems.Sort((p1, p2) => p1.Order.CompareTo(p2.Order));
                PricesReceived?.Invoke();
            }
            catch (InAppBillingPurchaseException billingEx)
            {
                //Exception in here means no prices can be requested
                RequestFailed?.Invoke();
                // Logs both the billing error name and its message.
                AnalyticsTracker.SendEvent("AndroidPriceRequestFailed", "errorCode", billingEx.PurchaseError.ToString(), "message", billingEx.Message);
            }
            catch (Exception ex)
            {
                RequestFailed?.Invoke();
                AnalyticsTracker.SendEvent("AndroidPriceRequestFailed", "message", ex.Message);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        //-------------------------------------------
        public void FinishUnprocessedTransactions()
        {
            // Does nothing on Android; queued purchases are handled by OnLogin instead.
            return;
        }

        //-------------------------------------------
        public async void RestorePurchases()
        {
            // The loader push is not awaited, so connecting starts while the popup is still
            // opening.
            var loader = new LoadingPopupPage("Trying to recover purchase...");
            PopupManager.PushModalAsync(loader);
            
            var billing = CrossInAppBilling.Current;
            var connected = await billing.ConnectAsync(true);
            // A failed connection only removes the loader and shows no alert.
            if (connected == false)
            {
                await PopupManager.RemovePageAsync(loader);
                return;
            }
            
            var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
            if (purchases == null)
            {
                await PopupManager.RemovePageAsync(loader);
                await PopupManager.PushModalAsync(Toast.Alert("Failed to recovery purchases."));
                return;
            }

            // Picks the purchase with the newest TransactionDateUtc. Ties keep the first one seen.
            // With timestamps of 1000 and 2000, the purchase at 2000 is chosen.
            InAppBillingPurchase latestPurchase = null;
            long latestTS = 0;
            foreach (var purchase in purchases)
            {
                var ts = purchase.TransactionDateUtc.ToUnixTimestamp();
                if (ts > latestTS)
                {
                    latestTS = ts;
                    latestPurchase = purchase;
                }
            }

            if (latestPurchase != null)
            {
                // Validation is started without waiting, so the toast below appears before the
                // server answers.
                ValidatePurchase(latestPurchase, billing);
            }

            await billing.DisconnectAsync();

            await PopupManager.RemovePageAsync(loader);
            // Shown whenever the store returned a list, including an empty one.
            await PopupManager.PushModalAsync(Toast.Success($"Purchases recovered!"));
        }
    }
}
