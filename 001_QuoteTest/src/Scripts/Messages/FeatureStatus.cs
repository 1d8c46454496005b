/*
 * Holds per-user feature flags and limits, and travels inside both the login reply and the
 * gift-claim reply.
 */
namespace QuoteTest.Scripts.Messages
{
    public class FeatureStatus
    {
        public bool premium;
        /// <summary>
        /// A new instance starts with gifting on for three days. Every other flag is false, each
        /// count is zero and the product id is null.
        /// </summary>
        public bool giftEnabled = true;
        public int giftDurationInDays = 3;
        public bool unlockedAll;
        public long giftTimestamp;
        public bool canOpenAuthorFromQuote;
        public int maxNumberOfLikedQuotes;
        public int maxNumberOfCreatedQuotes;
        public int maxNumberActivePlaylists;
        public bool giftClaimed;
        public string selectedProductId;
        public bool showQuotesForLockedPlaylists;
        public bool hasFullSearch;
        public bool wasPremium;
    }
}
