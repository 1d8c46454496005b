/*
 * Names the two sides, left and right, used to place chart elements.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    public enum Position
    {
        Left,
        Right,
    }
}
