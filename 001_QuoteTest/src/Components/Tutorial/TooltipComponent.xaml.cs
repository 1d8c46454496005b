/*
 * Positions a tooltip bubble and its arrow next to a target rectangle on screen, taken either from
 * an anchor view's screen frame or from an explicit frame. Setting TooltipData fills in the
 * target, side, text and fonts. Each layout pass then rotates the arrow, places it at the target's
 * anchor point, and places the text box at the arrow's own anchor point. The text box is kept
 * inside the screen margins, and both children are laid out inside Holder relative to the area
 * that covers them both.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Labels;
using QuoteTest.Scripts.Utilities;
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rectangle = Xamarin.Forms.Rectangle;

namespace QuoteTest.Components.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TooltipComponent : ContentView
    {
        public string Message
        {
            set => this.LblMessage.FormattedText = LabelUtils.GetFormattedString(value, this.LblMessage);
        }
        
        /// <summary>
        /// True for Top and Bottom; then ClipTextBoundsIfNeeded slides and clamps the box along X,
        /// and for Left and Right it does so along Y.
        /// </summary>
        protected bool EnabledHorizontalMoving
        {
            get => this.TooltipPosition is TooltipPosition.Bottom or TooltipPosition.Top;
        }
        
        public Rectangle? TargetFrame { get; set; }
        
        public TooltipData TooltipData
        {
            set
            {
                // An anchor view takes precedence; its screen frame is read once here, so later
                // moves of that view are not tracked.
                if (value.AnchorView != null)
                {
                    TargetFrame = value.AnchorView.GetScreenFrame();
                }
                else
                {
                    TargetFrame = value.Frame;
                }

                this.TooltipPosition = value.TooltipPosition;
                this.ArrowFrame.Opacity = value.HasArrow ? 1 : 0;
                this.LblMessage.FontSize = value.FontSize;
                this.TitleLabel.Text = value.Title;
                this.TitleLabel.IsVisible = !string.IsNullOrEmpty(value.Title);
            
                this.LblMessage.FontSize *= ViewUtility.GetFontScale();

                IconTintColorEffect.SetTintColor(this.ArrowFrame, ColorUtil.GetFromResources("TooltipBackground"));
            
                Message = value.message;
            }
        }
        
        public View? AnchorView
        {
            set
            {
                // A null view is ignored, and any previous TargetFrame is kept.
                if (value != null)
                {
                    TargetFrame = value.GetScreenFrame();
                }
            }
        }
        
        /// <summary>
        /// Minimum gap in layout units kept between the text box and the screen edges.
        /// </summary>
        public int MinHorizontalPaddings { get; set; } = 15;
        public int MinVerticalPaddings { get; set; } = 15;
        /// <summary>
        /// Shift applied to the text box along the arrow's axis; ClipTextBoundsIfNeeded flips its
        /// sign for Top and Left.
        /// </summary>
        public int ArrowOffsetVertically { get; set; } = -6;
        public int ArrowOffsetHorizontally { get; set; } = -2;

        public TooltipPosition TooltipPosition { get; set; } = TooltipPosition.Bottom;
        public bool IncludeStatusBar { get; set; } = true;
        
        public TooltipComponent()
        {
            InitializeComponent();
            this.TitleLabel.FontSize *= ViewUtility.GetFontScale();
            this.LblMessage.FontSize *= ViewUtility.GetFontScale();
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            // Until a target is known, the children keep whatever layout the base pass gave them.
            if (TargetFrame != null)
            {
                UpdateLayout();
            }
        }

        private void UpdateLayout()
        {
            RotateArrowIfNeeded();
            
            Rectangle arrowBounds = GetArrowLayoutBounds();
            Rectangle textBounds = GetTextLayoutBounds(arrowBounds);
            // Holder is sized to the union of both boxes, so the child positions below are made
            // relative to its origin. For example, arrow at (100,200) and text at (40,210) give a
            // union origin of (40,200), so the arrow goes to (60,0) and the text to (0,10).
            Rectangle unionBounds = arrowBounds.Union(textBounds);

            // The status bar height is added only to Holder's Y; the screen-based clamping in
            // ClipTextBoundsIfNeeded does not account for it.
            double statusBarHeight = IncludeStatusBar
                ? ViewUtility.GetStatusBarHeight()
                : 0;
            
            Holder.Layout(new Rectangle(unionBounds.X, unionBounds.Y + statusBarHeight, unionBounds.Width, unionBounds.Height));

            var unionRect = new Rectangle(arrowBounds.X - unionBounds.X, arrowBounds.Y - unionBounds.Y, arrowBounds.Width, arrowBounds.Height);
            var textRect = new Rectangle(textBounds.X - unionBounds.X, textBounds.Y - unionBounds.Y, textBounds.Width, textBounds.Height);

            AbsoluteLayout.SetLayoutBounds(ArrowFrame, unionRect);
            AbsoluteLayout.SetLayoutBounds(TooltipTextHolder, textRect);
        }
        
        
        private Rectangle GetArrowLayoutBounds()
        {
            var anchorPoint = TargetFrame.Value.GetAnchorPointScreenCoordinates(
                this.TooltipPosition.ToAnchorPoint());

            // With the arrow not visible, the whole target frame stands in as the arrow box, so
            // the text anchors directly to the target.
            if (!ArrowFrame.IsVisible)
            {
                return TargetFrame.Value;
            }
            
            var positionOffset = this.TooltipPosition.GetTooltipPositionOffsetMultiplier();

            double x = anchorPoint.X + positionOffset.xMultiplier * ArrowFrame.WidthRequest;
            double y = anchorPoint.Y + positionOffset.yMultiplier * ArrowFrame.HeightRequest;

            return new Rectangle(x, y, ArrowFrame.WidthRequest, ArrowFrame.HeightRequest);
        }
        
        
        private Rectangle GetTextLayoutBounds(Rectangle arrowBounds)
        {
            var anchorPoint = arrowBounds.GetAnchorPointScreenCoordinates(this.TooltipPosition.ToAnchorPoint());

            var positionOffset = this.TooltipPosition.GetTooltipPositionOffsetMultiplier();

            // The text box's current laid-out Width and Height are used, so its placement depends
            // on the size from the previous measure.
            double x = anchorPoint.X + positionOffset.xMultiplier * this.TooltipTextHolder.Width;
            double y = anchorPoint.Y + positionOffset.yMultiplier * this.TooltipTextHolder.Height;
            
            // The height is rebuilt from TextHolders plus the vertical padding and 10 extra units,
            // rather than taken from TooltipTextHolder.Height.
            var tooltipTextRec = new Rectangle(x, y, this.TooltipTextHolder.Width, this.TextHolders.Height 
                                                                                   + this.TooltipTextHolder.Padding.Top 
                                                                                   + this.TooltipTextHolder.Padding.Bottom + 10);

            return ClipTextBoundsIfNeeded(tooltipTextRec);
        }
        
        private Rectangle ClipTextBoundsIfNeeded(Rectangle textBoundsRec)
        {
            var screenWidth = ViewUtility.GetScreenWidth();

            if (EnabledHorizontalMoving)
            {
                // First shifts an overflowing box left so that it ends at the margin. Then X is
                // clamped into [padding, screen - padding], and the width is capped at the screen
                // width minus both margins. For example, with screen 400, padding 15, X 300 and
                // width 150, the right edge 450 is past 385, so X becomes 235.
                if (textBoundsRec.X + textBoundsRec.Width > screenWidth - MinHorizontalPaddings)
                {
                    textBoundsRec.X = screenWidth - MinHorizontalPaddings - textBoundsRec.Width;
                }

                textBoundsRec.X = Math.Min(screenWidth - MinHorizontalPaddings, textBoundsRec.X);
                textBoundsRec.X = Math.Max(MinHorizontalPaddings, textBoundsRec.X);

                var possibleWidth = screenWidth - 2 * MinHorizontalPaddings;
                textBoundsRec.Width = Math.Min(possibleWidth, textBoundsRec.Width);

                var transformationMultiplier = this.TooltipPosition == TooltipPosition.Top 
                    ? -1 
                    : 1;

                // For Bottom, Y moves by -6, toward the arrow; for Top it moves by +6, again
                // toward the arrow.
                textBoundsRec.Y = textBoundsRec.Y + transformationMultiplier * ArrowOffsetVertically;
            }
            else
            {
                var screenHeight = ViewUtility.GetScreenHeight();

                // Same sliding and clamping as the horizontal branch, applied to Y and height
                // against the screen height.
                if (textBoundsRec.Y + textBoundsRec.Height > screenHeight - MinVerticalPaddings)
                {
                    textBoundsRec.Y = screenHeight - MinVerticalPaddings - textBoundsRec.Height;
                }

                textBoundsRec.Y = Math.Min(screenHeight - MinVerticalPaddings, textBoundsRec.Y);
                textBoundsRec.Y = Math.Max(MinVerticalPaddings, textBoundsRec.Y);
                
                var possibleHeight = screenHeight - 2 * MinVerticalPaddings;
                textBoundsRec.Height = Math.Min(possibleHeight, textBoundsRec.Height);
                
                var transformationMultiplier = this.TooltipPosition == TooltipPosition.Left
                    ? -1 
                    : 1;

                // With the default of -2, Right moves X by -2 and Left by +2, in both cases toward
                // the arrow.
                textBoundsRec.X = textBoundsRec.X + transformationMultiplier * ArrowOffsetHorizontally;
            }

            // A final check on either branch trims the width so that the right edge stays at least
            // one margin from the screen edge. It shrinks the box rather than moving it.
            if (textBoundsRec.X + textBoundsRec.Width + MinHorizontalPaddings > screenWidth)
            {
                textBoundsRec.Width = screenWidth - MinHorizontalPaddings - textBoundsRec.X;
            }

            return textBoundsRec;
        }

        private void RotateArrowIfNeeded()
        {
            // Top returns before the rotation anchor is set, so it keeps any existing AnchorX and
            // AnchorY. The other sides rotate the arrow about its center.
            if (this.TooltipPosition == TooltipPosition.Top)
            {
                this.ArrowFrame.Rotation = 0;
                return;
            }
            
            this.ArrowFrame.AnchorX = 0.5f;
            this.ArrowFrame.AnchorY = 0.5f;
            
            switch (this.TooltipPosition)
            {
                case TooltipPosition.Right:
                    this.ArrowFrame.Rotation = 90;
                    break;
                case TooltipPosition.Left:
                    this.ArrowFrame.Rotation = 270;
                    break;
                case TooltipPosition.Bottom:
                    this.ArrowFrame.Rotation = 180;
                    break;
            }
        }
    }
}
