/*
 * Request asking whether the given post is saved.
 */
using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class GetPostSavedInfoRequest
    {
        public long postId;
        
        public static string Url => "/feed/get_saved_info";
    }
}
