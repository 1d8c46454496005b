// Stand-in for Plugin.InAppBilling: fixed prices; nothing is paid unless a test records a purchase with RecordPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();

        internal static readonly List<InAppBillingPurchase> Purchases = new List<InAppBillingPurchase>();

        /// <summary>
        /// For tests only: the store now holds a paid subscription to productId.
        /// </summary>
        public static void RecordPurchase(string productId)
        {
            Purchases.Add(new InAppBillingPurchase
            {
                ProductId = productId,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                State = PurchaseState.Purchased,
                TransactionDateUtc = DateTime.UtcNow
            });
        }

        /// <summary>
        /// For tests only: the store forgets every recorded purchase.
        /// </summary>
        public static void ClearPurchases() => Purchases.Clear();
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases);

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);

        Task FinalizePurchaseAsync(string purchaseToken);
    }

    class InAppBillingImplementation : IInAppBilling
    {
        /// <summary>
        /// Connecting always succeeds here, with no store behind it.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult(productIds.Select(id =>
            {
                // Prices are fixed rather than read from the store: an id containing "year" costs
                // 29990000 micros, shown as $29.99; any other id costs 4990000, shown as $4.99.
                long micros = id.Contains("year") ? 29990000 : 4990000;
                return new InAppBillingProduct
                {
                    ProductId = id,
                    Description = id,
                    CurrencyCode = "USD",
                    MicrosPrice = micros,
                    LocalizedPrice = "$" + (micros / 1000000d).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
                };
            }).ToList().AsEnumerable());
        }

        /// <summary>
        /// Null (cancelled) unless a test recorded a purchase of productId.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType) =>
            Task.FromResult(CrossInAppBilling.Purchases.LastOrDefault(p => p.ProductId == productId));

        /// <summary>
        /// itemType is ignored; every recorded purchase is returned.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult(CrossInAppBilling.Purchases.ToList().AsEnumerable());

        public Task FinalizePurchaseAsync(string purchaseToken)
        {
            foreach (var purchase in CrossInAppBilling.Purchases.Where(p => p.PurchaseToken == purchaseToken))
                purchase.IsAcknowledged = true;
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Only Subscription exists here; the library also has in-app purchase types.
    /// </summary>
    public enum ItemType
    {
        Subscription
    }

    public enum PurchaseState
    {
        Purchased
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        UserCancelled
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public bool? IsAcknowledged { get; set; }

        public PurchaseState State { get; set; }

        public DateTime TransactionDateUtc { get; set; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string LocalizedPrice { get; set; }

        public string Description { get; set; }

        public string CurrencyCode { get; set; }

        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        /// <summary>
        /// Never set in this stub, so it reads AppStoreUnavailable, the enum's first value.
        /// </summary>
        public PurchaseError PurchaseError { get; }
    }
}
