/*
 * Request that saves or unsaves a post depending on the save flag.
 */
using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class SavePostRequest
    {
        public long postId;
        public bool save;
        
        public static string Url => "/feed/save"; 
    }
}
