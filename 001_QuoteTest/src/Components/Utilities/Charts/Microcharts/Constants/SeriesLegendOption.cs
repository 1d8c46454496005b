/*
 * Places a chart's series legend at the top, at the bottom, or nowhere.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    public enum SeriesLegendOption
    {
        Top,
        Bottom,
        None,
    }
}
