namespace QuoteTest.Scripts.Messages.Habits
{
    /// <summary>
    /// Values of HabitWrapper.FrequencyUnit; Daily is HabitWrapper.HabitTypeDefault.
    /// </summary>
    public static class FrequencyUnit
    {
        public const int Daily = 1;
        public const int Weekly = 2;
        public const int Monthly = 3;
    }

    /// <summary>
    /// The same values as FrequencyUnit, as the frequency popup names them.
    /// </summary>
    public enum eHabitFrequencyUnit
    {
        Day = FrequencyUnit.Daily,
        Week = FrequencyUnit.Weekly,
        Month = FrequencyUnit.Monthly,
    }
}
