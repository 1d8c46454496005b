/*
 * Tells apart the average mood for core values that were done and those that were not.
 */
namespace QuoteTest.Components.Stats
{
    public enum AvgMoodType
    {
        CoreValueDone,
        CoreValueNotDone,
    }
}
