namespace QuoteTest.Components.Popups.Moods
{
    /// <summary>
    /// Selects which variant of the mood check-in popup is shown.
    /// </summary>
    public enum MoodCheckInType
    {
        Ftue,
        Regular,
        Light,
        RegularForced
    }
}
