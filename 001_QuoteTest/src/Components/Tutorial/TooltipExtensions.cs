using Xamarin.Forms;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Tutorial
{
    /// <summary>
    /// Data class for tooltip.
    /// </summary>
    public class TooltipData
    {

        /// <summary>
        /// Horizontaly anchored view.
        /// </summary>
        public View AnchorView;
        
        /// <summary>
        /// Anchored to bottom/top/left/right.
        /// </summary>
        public TooltipPosition TooltipPosition;

        /// <summary>
        /// Tooltip message.
        /// </summary>
        public string message;
        
        /// <summary>
        /// Tooltip title.
        /// </summary>
        public string Title;
        
        /// <summary>
        /// Frame rect.
        /// </summary>
        public Rectangle Frame;

        /// <summary>
        /// Font size.
        /// </summary>
        public double FontSize;

        /// <summary>
        /// Whether the arrow is visible.
        /// </summary>
        public bool HasArrow = true;

        /// <summary>
        /// Whether the overlay shows its tap-to-continue hint under the tooltip.
        /// </summary>
        public bool HasFooter;
        
        /// <summary>
        /// Creates a new instance of <see cref="TooltipData"/>.
        /// </summary>
        /// <param name="frame">The frame this tooltip will be anchored on.</param>
        /// <param name="tooltipPosition">Which position the tooltip will be to the frame.</param>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="hasArrow">Whether it has an arrow.</param>
        /// <param name="fontSize">The font size.</param>
        /// <param name="hasFooter">Whether the tap-to-continue hint shows.</param>
        public TooltipData(Rectangle frame, TooltipPosition tooltipPosition, string  message, string title = null, bool hasArrow = true, double fontSize = 12, bool hasFooter = false)
        {
            // This constructor leaves AnchorView null, so the tooltip is placed by Frame alone;
            // the default font size here is 12, not the 14 used with an anchor view.
            this.Frame = frame;
            this.TooltipPosition = tooltipPosition;
            this.message = message;
            this.Title = title;
            this.HasArrow = hasArrow;
            this.FontSize = fontSize;
            this.HasFooter = hasFooter;
        }
        
        /// <summary>
        /// Creates a new instance of <see cref="TooltipData"/>.
        /// </summary>
        /// <param name="anchorView">The view this tooltip will be aligned to.</param>
        /// <param name="tooltipPosition">Which position the tooltip will be to the frame.</param>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="hasArrow">Whether it has an arrow.</param>
        /// <param name="fontSize">The font size.</param>
        /// <param name="hasFooter">Whether the tap-to-continue hint shows.</param>
        public TooltipData(View anchorView, TooltipPosition tooltipPosition, string  message, string title = null, bool hasArrow = true, double fontSize = 14, bool hasFooter = false)
        {
            // This constructor leaves Frame at its default empty rectangle, so placement comes
            // from the anchor view; the default font size is 14.
            this.AnchorView = anchorView;
            this.TooltipPosition = tooltipPosition;
            this.message = message;
            this.Title = title;
            this.HasArrow = hasArrow;
            this.FontSize = fontSize;
            this.HasFooter = hasFooter;
        }
    }

    /// <summary>
    /// Helper methods for TooltipPosition.
    /// </summary>
    public static class TooltipExtensions
    {

        /// <summary>
        /// Converts TooltipPosition to AnchorPoint.
        /// </summary>
        /// <param name="tooltipPosition"></param>
        /// <returns></returns>
        public static AnchorPoint ToAnchorPoint(this TooltipPosition tooltipPosition)
        {
            // Each side maps to the centre of that same side of the anchor, so the arrow meets the
            // anchor's edge midway.
            switch (tooltipPosition)
            {
                case TooltipPosition.Bottom:
                    return AnchorPoint.BottomCenter;
                case TooltipPosition.Left:
                    return AnchorPoint.LeftCenter;
                case TooltipPosition.Right:
                    return AnchorPoint.RightCenter;
                case TooltipPosition.Top:
                    return AnchorPoint.TopCenter;
                // Any value not listed falls back to the same point as Bottom.
                default:
                    return AnchorPoint.BottomCenter;
            }
        }

        /// <summary>
        /// Get the offset multiplier to be used to pad the tooltip from the view its being touching.
        /// </summary>
        /// <param name="tooltipPosition"></param>
        /// <returns></returns>
        public static (double xMultiplier, double yMultiplier) GetTooltipPositionOffsetMultiplier(this TooltipPosition tooltipPosition)
        {
            // The pair multiplies the tooltip's own width and height to shift it off its anchor
            // point. With Top and a 200 by 80 tooltip, the shift is (-100, -80): centred
            // horizontally and lifted by its full height so it sits above the anchor.
            switch (tooltipPosition)
            {
                case TooltipPosition.Top:
                    return (-0.5, -1);
                case TooltipPosition.Bottom:
                    // Bottom only centres horizontally; a zero vertical factor lets the tooltip
                    // start at the anchor point and hang below it.
                    return (-0.5, 0);
                case TooltipPosition.Left:
                    return (-1, -0.5);
                case TooltipPosition.Right:
                    return (0, -0.5);
                // Values not listed apply no shift, unlike ToAnchorPoint, which treats them as
                // Bottom.
                default:
                    return (0, 0);
            }
        }
    }
}
