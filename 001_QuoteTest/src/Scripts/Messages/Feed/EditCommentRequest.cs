/*
 * Request carrying a comment id and its replacement text.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class EditCommentRequest
    {
        public long commentId;
        public string comment;

        public static string Url => "/feed/comment/edit";
    }
}
