/*
 * Chooses whether chart labels appear on no side, on both sides, or on the right only.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    public enum LabelMode
    {
        None,
        LeftAndRight,
        RightOnly,
    }
}
