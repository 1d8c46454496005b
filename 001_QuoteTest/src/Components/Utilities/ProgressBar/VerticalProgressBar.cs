/*
 * Draws a vertical progress bar on a SkiaSharp canvas: first a rounded placeholder rectangle
 * filling the canvas, then a rounded fill with a horizontal gradient whose height is Progress
 * times the canvas height. The fill is always drawn from the canvas top. When IsTopDown is false,
 * the view is rotated 180 degrees so the fill appears to grow from the bottom. Changes to
 * CornerRadius or IsTopDown invalidate the surface so it is repainted.
 */
using Xamarin.Forms;
using SkiaShapeView = SkiaSharp.Views.Forms.SKCanvasView;
using SkiaShape = SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;

namespace QuoteTest.Components.Utilities.ProgressBar
{
    public class VerticalProgressBar : BaseProgressBar
    {
        /// <summary>
        /// validateValue rejects negative radii; the value is in view units and is scaled to pixels
        /// when drawn.
        /// </summary>
        public static BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius",
                                                                                      typeof(float),
                                                                                      typeof(VerticalProgressBar),
                                                                                      0f,
                                                                                      BindingMode.TwoWay,
                                                                                      validateValue: (_, value) => value != null && (float)value >= 0,
                                                                                      propertyChanged: OnPropertyChangedInvalidate);

		public float CornerRadius
		{
			get => (float)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}

        public static BindableProperty IsTopDownProperty = BindableProperty.Create("IsTopDown",
                                                                                      typeof(bool),
                                                                                      typeof(VerticalProgressBar),
                                                                                      false,
                                                                                      BindingMode.TwoWay,
                                                                                      propertyChanged: OnPropertyChangedInvalidate);

        public bool IsTopDown
        {
            get => (bool)GetValue(IsTopDownProperty);
            set => SetValue(IsTopDownProperty, value);
        }

        /// <summary>
        /// Shared change callback for both properties; it invalidates the surface so OnPaintSurface
        /// runs again with the new value.
        /// </summary>
        static void OnPropertyChangedInvalidate(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as VerticalProgressBar;
            if (oldvalue == newvalue)
            {
                return;
            }
            control.InvalidateSurface();
        }

        protected override void OnPaintSurface(SkiaShape e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            float width = (float)(Width);
            // Canvas pixels per view unit, for example a canvas 300 px wide on a view 100 units
            // wide gives 3, which turns a radius of 4 into 12 px.
            float fillRatioX = CanvasSize.Width / width;
            // The radius is scaled; the rectangles below use the canvas pixel width and
            // pixel height.
            float scaledCornerRadius = this.CornerRadius * fillRatioX;
            int canvasHeight = e.Info.Height;

            // Floored pixel height of the fill, for example 400 px at Progress 0.37 gives 148.
            int progressHeight = (int)Math.Floor(info.Height * Progress);

            // Rotation is set during painting, so it follows IsTopDown on every redraw.
            if (!IsTopDown)
            {
                Rotation = 180;
            }
            else
            {
                Rotation = 0;
            }

            // Clears the whole canvas before each paint so a shrinking fill leaves nothing behind.
            canvas.Clear();

            SKRoundRect round_rect = new SKRoundRect(new SKRect(0, 0, info.Width, canvasHeight), scaledCornerRadius, scaledCornerRadius);

            var ProgressBarBkgPaint = new SKPaint
            {
                Color = ProgressBarPlaceholderColor.ToSKColor(),
                IsAntialias = true
            };

            canvas.DrawRoundRect(round_rect, ProgressBarBkgPaint);

            SKRoundRect round_rect_progress = new SKRoundRect(new SKRect(0, 0, info.Width, progressHeight), scaledCornerRadius, scaledCornerRadius);
            using (var ProgressBarPaint = new SKPaint
            {
                IsAntialias = true
            })
            {
                var rect = new SKRect(0, 0, info.Width, progressHeight);
                // The gradient runs left to right across the fill's width, from ProgressEndColor
                // at the left edge to ProgressStartColor at the right, and is constant vertically.
                ProgressBarPaint.Shader = SKShader.CreateLinearGradient(
                new SKPoint(rect.Left, rect.Top),
                new SKPoint(rect.Right, rect.Top),
                new[]
                {
                    ProgressEndColor.ToSKColor(),
                    ProgressStartColor.ToSKColor()
                }
                , new float[] { 0, 1 }
                , SKShaderTileMode.Clamp);

                canvas.DrawRoundRect(round_rect_progress, ProgressBarPaint);
            }
        }
    }
}
