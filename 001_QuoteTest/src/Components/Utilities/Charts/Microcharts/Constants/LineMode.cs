/*
 * Chooses no line, a spline, or straight segments between chart points.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    public enum LineMode
    {
        None,
        Spline,
        Straight,
    }
}
