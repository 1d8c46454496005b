/*
 * Response holding whether the post is saved.
 */
using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class GetPostSavedInfoResponse
    {
        public bool saved;
    }
}
