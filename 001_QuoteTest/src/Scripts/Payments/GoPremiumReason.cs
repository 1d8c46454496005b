/*
 * Lists the places and actions from which the premium offer can be opened.
 */
namespace QuoteTest.Scripts.Payments
{
    /// <summary>
    /// No member has an explicit number, so each value is its position counted from 0. Inserting a
    /// member in the middle shifts every later value, which matters to any code that stores these
    /// values as ints or compares them as ints.
    /// </summary>
    public enum GoPremiumReason
    {
        Search,
        ViewPlaylist,
        AddQuoteFromCamera,
        AddQuote,
        AddQuoteFromGallery,
        AddToActive,
        AddQuoteToPlaylist,
        LikeQuote,
        AuthorLocked,
        SavePlaylist,
        ArtistsRadio,
        QuoteRadio,
        LockedFeature,
        Content,
        DailyMixPersonalisation,
        DailyMixPersonalisationNumberOfTags,
        GoPremiumHeader,
        CustomizeActivePlaylist,
        AddHabit,
        MultipleHabitReminders,
        FtueOffer,
        HeaderUpgradeButton,
        AddPrinciple,
        Leaderboards,
        Feed,
        CreateQuotePlaylist,
        ExploreCoreValues,
        ExploreCoreValuesQuotes,
        CreatePrincipleList,
        StatCoreValueAvgMoodDone,
        StatCoreValueAvgMoodSkipped,
        CoreValuesTimeline,
        MoodAvgChart,
        MoodTimeline,
        TopCoreValuesChart,
        WisdomCorner,
        DecisionMaking,
        CompleteSkippedHabit,
        HabitAvgAll,
        HabitAvgSingle,
        HabitAvgPrinciple
    }
}
