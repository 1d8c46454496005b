using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Scripts.Enums
{
    /// <summary>
    /// Values of a habit's FrequencyUnit.
    /// </summary>
    public static class FrequencyType
    {
        public const int Daily = FrequencyUnit.Daily;
        public const int Weekly = FrequencyUnit.Weekly;
        public const int Monthly = FrequencyUnit.Monthly;
    }
}
