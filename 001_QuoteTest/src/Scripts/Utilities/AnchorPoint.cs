/*
 * Names eight anchor points: three along the top, three along the bottom, and the centres of the
 * left and right sides.
 */
namespace QuoteTest.Scripts.Utilities
{
    public enum AnchorPoint
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        LeftCenter,
        RightCenter,
    }
}
