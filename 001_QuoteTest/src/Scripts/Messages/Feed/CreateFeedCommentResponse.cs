/*
 * Response carrying the comment message the server returns.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class CreateFeedCommentResponse
    {
        public FeedPostCommentMsg commentMsg;
    }
}
