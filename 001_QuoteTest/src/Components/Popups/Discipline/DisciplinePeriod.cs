namespace QuoteTest.Components.Popups.Discipline
{
    /// <summary>
    /// Length of the time window used by the discipline popup.
    /// </summary>
    public enum DisciplinePeriod
    {
        Week,
        TwoWeeks,
        Month,
        Year,
        All,
        /// <summary>
        /// Today's default data only, nothing fetched from the server.
        /// </summary>
        Default
    }
}
