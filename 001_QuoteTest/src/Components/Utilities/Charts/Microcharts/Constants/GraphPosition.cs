/*
 * Chooses whether a chart fills its area or is centred in it.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    public enum GraphPosition
    {
        AutoFill,
        Center,
    }
}
