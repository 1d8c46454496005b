/*
 * Chooses how chart points are drawn: not at all, as circles, or as squares.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    public enum PointMode
    {
        None,
        Circle,
        Square,
    }
}
