/*
 * Android side of the purchase and identity tracking that shared code resolves through the
 * Xamarin.Forms DependencyService, forwarding each call to the Kochava tracker's static Client.
 */
using Kochava.Tracker;
using QuoteTest.Droid.Scripts;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Kochava;
using System.Collections.Generic;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidKochavaDependecy))]

namespace QuoteTest.Droid.Scripts
{
    public class AndroidKochavaDependecy : KochavaDependecy
    {
        public void BuyItem(PaymentItem paymentItem)
        {
            // The purchase event is named by the payment item's id rather than a display name.
            Event purchase = new Event(EventType.Purchase);
            purchase.Name = paymentItem.Id;
            purchase.Price = paymentItem.PriceValue;
            purchase.Currency = paymentItem.CurrencyCode;

            Client.SendEvent(purchase);
        }


        public void SendIdentityLink(long userId)
        {
            Dictionary<string, string> identity = new Dictionary<string, string>();
            // A fresh dictionary per call holds the single key, with the id sent as a decimal
            // string.
            identity.Add("User ID", userId.ToString());

            Client.SetIdentityLink(identity);
        }
    }
}
