/*
 * Defines the request and reply for fetching the quotes that friends of the given user liked.
 */
namespace QuoteTest.Scripts.Messages
{
    using System.Collections.Generic;

    public class GetFriendLikedQuotesRequest
    {
        public long userId;
        public static string Url = "/quote/get_friend_liked_quotes";
    }

    public class GetFriendLikedQuotesResponse
    {
        public List<Quote> quotes;
    }
}
