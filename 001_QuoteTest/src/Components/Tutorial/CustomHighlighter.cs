/*
 * Fills the whole canvas with HighlightFillColor except for a rounded-rectangle hole described by
 * RectangleInfo, and reports taps inside or outside that hole through separate events. Changing
 * either bindable property invalidates the surface, and OnPaintSurface then rebuilds the hole
 * through RoundedRect and clips it out before filling. Frame and radii come in device-independent
 * units and are multiplied by the display density, so painting and hit testing both work in
 * pixels.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace QuoteTest.Components.Tutorial
{
    public class CustomHighlighter : SKCanvasView
    {
        #region Events

        /// <summary>
        /// Raised by OnTouch when the touch point lies inside the plain frame rectangle.
        /// </summary>
        public event EventHandler OnHighlightedTapped;
        /// <summary>
        /// Raised by OnTouch for any touch outside the frame rectangle.
        /// </summary>
        public event EventHandler Tapped;

        #endregion

        #region Public Fields and Properties

        /// <summary>
        /// Null leaves the clip path empty, so the fill covers the entire canvas with no hole.
        /// </summary>
        public static readonly BindableProperty RectangleInfoProperty =
            BindableProperty.Create(nameof(RectangleInfo), typeof(HighlightRectangleInfo), typeof(CustomHighlighter),
                null);

        /// <summary>
        /// Defaults to transparent, so the overlay is invisible until a color is set.
        /// </summary>
        public static readonly BindableProperty HighlightFillColorProperty =
            BindableProperty.Create(nameof(HighlightFillColor), typeof(Color), typeof(CustomHighlighter),
                Color.Transparent);

        public HighlightRectangleInfo RectangleInfo
        {
            get => (HighlightRectangleInfo) GetValue(RectangleInfoProperty);
            set => SetValue(RectangleInfoProperty, value);
        }

        public Color HighlightFillColor
        {
            get => (Color) GetValue(HighlightFillColorProperty);
            set => SetValue(HighlightFillColorProperty, value);
        }

        #endregion

        #region Methods

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            // The whole canvas is cleared before clipping, because the hole is never painted
            // afterwards and would otherwise keep its old pixels.
            canvas.Clear(SKColors.Transparent);

            using SKPath clipPath = new SKPath();

            HighlightRectangleInfo highlightRectangleInfo = RectangleInfo;
            if (highlightRectangleInfo != null)
            {
                clipPath.AddPath(RoundedRect(highlightRectangleInfo));
            }

            // Difference keeps only the area outside the path drawable, so the following DrawPaint
            // fills around the hole; anti-aliasing smooths the curved corners.
            canvas.ClipPath(clipPath, SKClipOperation.Difference, true);

            using SKPaint paint = new SKPaint();
            paint.Style = SKPaintStyle.Fill;
            paint.Color = HighlightFillColor.ToSKColor();

            canvas.DrawPaint(paint);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only these two properties affect the drawing, so other property changes cause no
            // repaint.
            if (RectangleInfoProperty.PropertyName.Equals(propertyName))
            {
                InvalidateSurface();
            }
            else if (HighlightFillColorProperty.PropertyName.Equals(propertyName))
            {
                InvalidateSurface();
            }
        }

        /// <summary>
        /// The Thickness values act as corner radii: Top is the top-right corner, Left the
        /// top-left, Bottom the bottom-left and Right the bottom-right.
        /// </summary>
        private static SKPath RoundedRect(HighlightRectangleInfo cornerRadiusInfo)
        {
            var path = new SKPath();

            float width = (float) (cornerRadiusInfo.Frame.Width * DeviceDisplay.MainDisplayInfo.Density);
            float height = (float) (cornerRadiusInfo.Frame.Height * DeviceDisplay.MainDisplayInfo.Density);
            float x = (float) (cornerRadiusInfo.Frame.X * DeviceDisplay.MainDisplayInfo.Density);
            float y = (float) (cornerRadiusInfo.Frame.Y * DeviceDisplay.MainDisplayInfo.Density);

            float customRadiusLeft = (float) cornerRadiusInfo.CornerRadius.Left;
            if (customRadiusLeft < 0)
            {
                customRadiusLeft = 0;
            }
            // Negative radii are clamped to zero, then scaled to pixels and doubled; for example,
            // Left 4 at density 2 becomes 16 pixels.
            customRadiusLeft = (float) (customRadiusLeft * DeviceDisplay.MainDisplayInfo.Density * 2);

            float customRadiusTop = (float) cornerRadiusInfo.CornerRadius.Top;
            if (customRadiusTop < 0)
            {
                customRadiusTop = 0;
            }
            customRadiusTop = (float) (customRadiusTop * DeviceDisplay.MainDisplayInfo.Density * 2);

            float customRadiusBottom = (float) cornerRadiusInfo.CornerRadius.Bottom;
            if (customRadiusBottom < 0)
            {
                customRadiusBottom = 0;
            }
            customRadiusBottom = (float) (customRadiusBottom * DeviceDisplay.MainDisplayInfo.Density * 2);

            float customRadiusRight = (float) cornerRadiusInfo.CornerRadius.Right;
            if (customRadiusRight < 0)
            {
                customRadiusRight = 0;
            }
            customRadiusRight = (float) (customRadiusRight * DeviceDisplay.MainDisplayInfo.Density * 2);

            // Each straight edge is the side minus the two corner radii on it; for example, width
            // 200 with Left 16 and Top 20 leaves a 164-pixel top edge. The radii on a side must
            // fit within it for this length to stay non-negative.
            float dimen1 = width - customRadiusLeft - customRadiusTop;
            float dimen2 = width- customRadiusBottom - customRadiusRight;

            float dimen3 = height - customRadiusLeft - customRadiusBottom;
            float dimen4 = height - customRadiusTop - customRadiusRight;

            // Starts on the right edge just below the top-right corner, then runs leftward along
            // the top, down the left side, rightward along the bottom and back up to here.
            path.MoveTo(x + width, y + customRadiusTop);

            if (customRadiusTop > 0)
            {
                // The control point sits on the frame's top-right corner and the curve ends on the
                // top edge.
                path.RQuadTo(0, -customRadiusTop, -customRadiusTop, -customRadiusTop);
            }
            else
            {
                // With a zero radius these moves have zero length and leave a sharp corner, as in
                // the other else branches.
                path.RLineTo(0, -customRadiusTop);
                path.RLineTo(-customRadiusTop, 0);
            }

            path.RLineTo(-dimen1, 0);

            if (customRadiusLeft > 0)
            {
                path.RQuadTo(-customRadiusLeft, 0, -customRadiusLeft, customRadiusLeft);
            }
            else
            {
                path.RLineTo(-customRadiusLeft, 0);
                path.RLineTo(0, customRadiusLeft);
            }

            path.RLineTo(0, 0 + dimen3);

            if (customRadiusBottom > 0)
            {
                path.RQuadTo(0, customRadiusBottom, customRadiusBottom, customRadiusBottom);
            }
            else
            {
                path.RLineTo(0, customRadiusBottom);
                path.RLineTo(customRadiusBottom, 0);
            }

            path.RLineTo(dimen2, 0);

            if (customRadiusRight > 0)
            {
                path.RQuadTo(customRadiusRight, 0, customRadiusRight, -customRadiusRight);
            }
            else
            {
                path.RLineTo(customRadiusRight, 0);
                path.RLineTo(0, -customRadiusRight);
            }

            // Climbs the right edge back to the start point before Close joins the outline.
            path.RLineTo(0, -dimen4);
            path.Close();
            return path;
        }

        /// <summary>
        /// Hit testing uses the same density scaling as RoundedRect. RectangleInfo must be set
        /// before any touch arrives, because it is dereferenced here without a null check.
        /// </summary>
        protected override void OnTouch(SKTouchEventArgs e)
        {
            base.OnTouch(e);

            float width = (float) (RectangleInfo.Frame.Width * DeviceDisplay.MainDisplayInfo.Density);
            float height = (float) (RectangleInfo.Frame.Height * DeviceDisplay.MainDisplayInfo.Density);
            float x = (float) (RectangleInfo.Frame.X * DeviceDisplay.MainDisplayInfo.Density);
            float y = (float) (RectangleInfo.Frame.Y * DeviceDisplay.MainDisplayInfo.Density);

            var rectangle = new Rectangle(x, y, width, height);

            // Contains tests the plain frame, so a tap in a cut-away corner still counts as inside
            // the highlight.
            if (rectangle.Contains(new Point(e.Location.X, e.Location.Y)))
            {
                OnHighlightedTapped?.Invoke(this, e);
            }
            else
            {
                Tapped?.Invoke(this, e);
            }
        }

        #endregion
    }
}
