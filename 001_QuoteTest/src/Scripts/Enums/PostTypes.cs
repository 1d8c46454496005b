using QuoteTest.Scripts.Messages.Feed;

namespace QuoteTest.Scripts.Enums
{
    /// <summary>
    /// Values of FeedPostWrapper.PostType, the same numbers as its POST_ constants.
    /// </summary>
    public enum PostTypes
    {
        Quote = FeedPostWrapper.POST_QUOTE,
        PrincipleReflection = FeedPostWrapper.POST_PRINCIPLE_REFLECTION,
        PrincipleList = FeedPostWrapper.POST_PRINCIPLE_LIST,
        Discussion = FeedPostWrapper.POST_DISCUSSION,
        HabitNote = FeedPostWrapper.POST_HABIT_NOTE,
    }
}
