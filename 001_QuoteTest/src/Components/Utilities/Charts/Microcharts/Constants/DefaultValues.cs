/*
 * Holds chart constants: a bar area alpha on a byte scale of 0 to 255, and a minimum bar height.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    internal static class DefaultValues
    {
        internal const byte BarAreaAlpha = 32;
        internal const float MinBarHeight = 4;
    }
}
