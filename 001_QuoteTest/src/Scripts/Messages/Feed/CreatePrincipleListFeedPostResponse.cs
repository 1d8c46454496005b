/*
 * Response carrying a single feed post message.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class CreatePrincipleListFeedPostResponse
    {
        public FeedPostMsg feedPostMsg;
    }
}
