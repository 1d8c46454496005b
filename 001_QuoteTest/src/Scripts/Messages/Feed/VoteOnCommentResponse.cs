/*
 * status defaults to true, so a reply without that field reads as success.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class VoteOnCommentResponse
    {
        public bool status = true;
    }
}
