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
        All
    }
}
