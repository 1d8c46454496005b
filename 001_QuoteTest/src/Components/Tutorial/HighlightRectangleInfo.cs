/*
 * Holds the hole geometry that CustomHighlighter draws: Frame in device-independent units and
 * CornerRadius, whose four values are used as per-corner radii.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Tutorial
{
    public class HighlightRectangleInfo
    {
        #region Constructors

        public HighlightRectangleInfo(Thickness cornerRadius, Rectangle frame)
        {
            CornerRadius = cornerRadius;
            Frame = frame;
        }

        #endregion

        #region Public Fields and Properties

        public Thickness CornerRadius;
        public Rectangle Frame;

        #endregion
    }
}
