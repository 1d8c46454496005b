/*
 * Defines a request that asks the server to set or clear premium status for a user id, and a reply
 * carrying the resulting feature status.
 */
using System.Xml.Serialization;

namespace QuoteTest.Scripts.Messages
{
    public class CheatDefinition
    {
        public class BecomePremiumRequest
        {
            public long userId;
            public bool shouldBecomePremium;
            
            
            public static string Url
            {
                get => "/napred/kosovo";
            }
        }

        public class BecomePremiumResponse
        {
            public FeatureStatus featureStatus;
        }
        
        
    }
}
