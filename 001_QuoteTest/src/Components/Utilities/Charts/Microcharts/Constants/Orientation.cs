/*
 * Sets the chart orientation to default, horizontal or vertical.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    public enum Orientation
    {
        Default,
        Horizontal,
        Vertical,
    }
}
