/*
 * Names the four kinds of form used in a mood entry.
 */
namespace QuoteTest.Components.Journal.Renderers.MoodEntry
{
    public enum MoodEntryFormType
    {
        Feelings,
        Activities,
        MoodRank,
        OpenEndQuestion
    }
}
