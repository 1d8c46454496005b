/*
 * Numbers the app's features explicitly, from 0 to 32, with no gaps between them.
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public enum FeatureId
    {
        /// <summary>
        /// Because every value is fixed in the code, changing a number changes which feature an
        /// existing int maps to when it is cast to this enum. Reordering the members, by contrast,
        /// changes nothing.
        /// </summary>
        LifeChart = 0,
        Feed = 1,
        ExploreCoreValueQuotes = 2,
        ExploreCoreValuePrinciples = 3,
        WisdomCorner = 4,
        WisdomCornerRecommendation = 5,
        WisdomCornerSearch = 6,
        WisdomCornerTopics = 7,
        WisdomCornerBooks = 8,
        WisdomCornerAuthors = 9,
        MultiplePrincipleList = 10,
        UserInterest = 11,
        DecisionMaking = 12,
        PrincipleDiscipline = 13,
        DailyInspirationCustomization = 14,
        StreakIncrement = 15,
        SkipDay = 16,
        AuthorRadio = 17,
        QuoteRadio = 18,
        HallOfFame = 19,
        DailyInspiration = 20,
        UserArchetype = 21,
        ActivePlaylist = 22,
        CreateQuotePlaylist = 23,
        PrincipleSlots = 24,
        HallOfFameContent = 25,
        Reflection = 26,
        Leaderboards = 27,
        Challenge = 28,
        UnlimitedQuoteLikes = 29,
        WisdomCornerContentUnlocked = 30,
        ProgressionRoad = 31,
        Journal = 32,
    }
}
