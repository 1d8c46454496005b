/*
 * Request naming the comment to delete, with its endpoint path.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class DeleteFeedCommentRequest
    {
        public long commentId;

        public static string Url => "/feed/comment/delete";
    }
}
