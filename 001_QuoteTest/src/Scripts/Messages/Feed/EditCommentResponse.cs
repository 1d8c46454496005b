/*
 * Response with a single status flag from a comment edit.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class EditCommentResponse
    {
        public bool status;
    }
}
