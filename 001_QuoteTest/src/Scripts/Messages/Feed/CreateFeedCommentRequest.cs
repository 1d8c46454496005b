/*
 * Request to add a comment to a post, carrying the replied-to comment id and nesting depth.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class CreateFeedCommentRequest
    {
        public long feedPostId;
        public long replyCommentId;
        public string text;
        public int depth;

        public static string Url => "/feed/post/create_comment"; 
    }
}
