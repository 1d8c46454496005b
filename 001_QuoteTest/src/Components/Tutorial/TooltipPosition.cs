/*
 * Names the four sides a tutorial tooltip can be placed on.
 */
namespace QuoteTest.Components.Tutorial
{
    public enum TooltipPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
