namespace QuoteTest.Scripts.Messages.Feed
{
    /// <summary>
    /// Post types as the post options name them; public quotes by the user or by people they
    /// follow both arrive as quote posts.
    /// </summary>
    public static class FeedPostTypes
    {
        public const int QuotesPublicByUser = FeedPostWrapper.POST_QUOTE;
        public const int QuotesPublicByFollowed = FeedPostWrapper.POST_QUOTE;
    }
}
