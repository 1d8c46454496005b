/*
 * Chooses dot or rectangle indicators for the non-scrollable carousel.
 */
namespace QuoteTest.Components.Utilities.NonScrollableCarousel
{
    public enum IndicatorType
    {
        Dot,
        Rectangle
    }
}
