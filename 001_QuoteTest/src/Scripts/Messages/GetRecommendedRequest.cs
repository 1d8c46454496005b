/*
 * Defines the request and reply for recommended quotes for a user, narrowed by topic and author
 * strings.
 */
namespace QuoteTest.Scripts.Messages
{
    using System.Collections.Generic;

    public class GetRecommendedRequest
    {
        public long userId;
        public string topic;
        public string author;
        public static string Url = "/quote/get_recommended";
    }

    public class GetRecommendedResponse
    {
        public List<Quote> quotes;
    }
}
