/*
 * Holds one purchasable subscription option, with price fields that can be refreshed from the
 * store and flags read by the payment screens.
 */
using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Payments
{
    public class PaymentItem
    {
        /// <summary>
        /// Case-sensitive substring checks on Duration, which must be set before these are read.
        /// </summary>
        public bool IsYearly => Duration.Contains("year");
        public bool IsMonthly => Duration.Contains("month");
        public bool IsSelected => Id.Equals(UserModel.Instance.FeatureStatus.selectedProductId);

        public string Price;
        public string Id;
        public string Description;
        public string Title;
        public string Duration;
        public int Order;
        public string CurrencyCode;
        public double PriceValue;
        public bool IsFavouriteOption;
        public bool IsTrial;
        public string TrialDuration;
        public bool IsBestOffer;

        /// <summary>
        /// Replaces only the price-related fields; Id, Title, Duration and the flags stay as they
        /// were.
        /// </summary>
        public void Update(string price, string description, string currencyCode, double priceValue)
        {
            Price = price;
            Description = description;
            CurrencyCode = currencyCode;
            PriceValue = priceValue;
        }

        public override string ToString()
        {
            return "Price: " + Price + ", Id: " + Id;
        }
    }
}
