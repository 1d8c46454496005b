/*
 * Response with a single status flag from comment deletion.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class DeleteFeedCommentResponse
    {
        public bool status;
    }
}
