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
        RegularForced,
        /// <summary>
        /// Shown as the regular check-in.
        /// </summary>
        NegativeMoodOnly,
        /// <summary>
        /// Names used by the habit and home screens for the regular and the light check-in.
        /// </summary>
        Full = Regular,
        Quick = Light
    }
}
