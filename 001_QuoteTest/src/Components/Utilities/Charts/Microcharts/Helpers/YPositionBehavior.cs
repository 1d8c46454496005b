namespace QuoteTest.Components.Utilities.Charts.Microcharts.Helpers
{
    /// <summary>
    /// Chooses how a chart label's Y position is shifted relative to its element.
    /// </summary>
    internal enum YPositionBehavior
    {
        None,
        UpToElementHeight,
        UpToElementMiddle,
        DownToElementMiddle
    }
}
