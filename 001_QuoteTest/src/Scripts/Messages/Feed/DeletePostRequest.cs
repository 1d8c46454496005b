/*
 * Request naming the feed post to delete, with its endpoint path.
 */
using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class DeletePostRequest
    {
        public long feedPostId;
        
        public static string Url => "/feed/delete";
    }
}
