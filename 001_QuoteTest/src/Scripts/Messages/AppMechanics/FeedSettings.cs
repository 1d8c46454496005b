/*
 * Feed limits read from JSON; FeedPostCommentMsg.CanEdit reads editWindowInHours as its edit
 * window.
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class FeedSettings
    {
        public int maxDepth;
        public int maxContentLenght;
        public int editWindowInHours;
        public bool defautlShareToFeedToggleValue;
    }
}
