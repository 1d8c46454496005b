/*
 * Defines a payment backend that lists items, requests their prices and buys them. It reports
 * results through settable callbacks, and handles login, logout, restoring purchases and finishing
 * unprocessed transactions.
 */
using System;
using System.Collections.Generic;
using static QuoteTest.Scripts.Messages.Payments.ApplePayments;

namespace QuoteTest.Scripts.Payments
{
    public interface IPaymentProvider
    {
        List<PaymentItem> GetPaymentItems();
        void Buy(PaymentItem item);
        void Initialize();
        void RequestPrices(List<PaymentItem> products);

        /// <summary>
        /// The callbacks are plain properties, so setting one replaces any earlier handler instead
        /// of adding to it.
        /// </summary>
        Action PricesReceived { set; get; }
        Action<PurchasedSubscriptionResponse> PurchasSucceeded { set; get; }
        Action<string> PurchaseFailed { set; get; }
        Action RequestFailed { set; get; }
        Action TransactionCanceled { set; get; }
        Action PurchasSucceededButNotProcessed { set; get; }

        void OnLogin();
        void OnLogout();
        void RestorePurchases();

        void FinishUnprocessedTransactions();
    }
}
