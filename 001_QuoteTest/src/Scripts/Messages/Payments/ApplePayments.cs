/*
 * Holds the request and reply for an Apple subscription purchase. The client sends the receipt and
 * a flag saying whether it was a restore. It gets back a status code, a FeatureStatus and the
 * restore flag.
 */
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using Newtonsoft.Json;

namespace QuoteTest.Scripts.Messages.Payments
{
    public class ApplePayments
    {
        public class PurchasedSubscriptionRequest
        {
            public static string Url { get { return "/payments/apple/purchase"; } }

            public string receipt;
            public bool isRestored;
        }

        public class PurchasedSubscriptionResponse
        {
            public int status;
            public FeatureStatus featureStatus;
            public bool isRestored;
        }
    }
}
