/*
 * Holds the request that reports an Android purchase to the server, sending the product id, the
 * app package name and the purchase token.
 */
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using Newtonsoft.Json;

namespace QuoteTest.Scripts.Messages.Payments
{
    public class AndroidPayments
    {
        public class PurchaseProductRequest
        {
            public static string Url { get { return "/payments/android/purchase"; } }
            public string productId;
            public string packageName;
            public string purchaseToken;
        }
    }
}
