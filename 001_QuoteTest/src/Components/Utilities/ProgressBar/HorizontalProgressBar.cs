/*
 * Draws a horizontal bar as two rounded rectangles. A full-width background comes first in the
 * placeholder colour. Over it, left-aligned, is a filled part whose pixel width is the canvas
 * width times Progress, shaded with a linear gradient across the filled part only. Corner radius
 * is given in view units and scaled to canvas pixels.
 */
using SkiaSharp;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using System;

namespace QuoteTest.Components.Utilities.ProgressBar
{
	public class HorizontalProgressBar : BaseProgressBar
	{
		/// <summary>
		/// Validation rejects negative radii; its own change callback repaints the view.
		/// </summary>
		public static BindableProperty CornerRadiusProperty = BindableProperty.Create(
			"CornerRadius",
			typeof(float),
			typeof(HorizontalProgressBar),
			5F,
			validateValue: (_, value) =>
			{
				return value != null && (float)value >= 0;
			},
			propertyChanged: OnPropertyChangedInvalidate);

		public float CornerRadius
		{
			get => (float)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}

		private static void OnPropertyChangedInvalidate(BindableObject bindable, object oldvalue, object newvalue)
		{
			var view = (HorizontalProgressBar)bindable;

			if (oldvalue != newvalue)
			{
				view.InvalidateSurface();
			}
		}

		protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
		{
			var info = e.Info;
			var canvas = e.Surface.Canvas;
			var width = (float)Width;
			// Converts view units to pixels. A 600-pixel canvas on a 200-unit-wide view gives a
			// scale of 3, so a radius of 5 becomes 15 pixels.
			var scale = CanvasSize.Width / width;
			var cornerRadius = CornerRadius * scale;
			var height = e.Info.Height;

			// Rounded down to whole pixels: 301 × 0.5 gives 150. Progress 0 gives a zero-width
			// rectangle.
			var progressWidth = (int)Math.Floor(info.Width * Progress);

			canvas.Clear();

			SKRoundRect bgRect = new SKRoundRect(new SKRect(0, 0, info.Width, height), cornerRadius, cornerRadius);
			SKRoundRect progressBarRect = new SKRoundRect(new SKRect(0, 0, progressWidth, height), cornerRadius, cornerRadius);

			SKPaint bgPaint = new SKPaint { Color = ProgressBarPlaceholderColor.ToSKColor(), IsAntialias = true };
			canvas.DrawRoundRect(bgRect, bgPaint);

			// The gradient runs from the end colour at the left edge to the start colour at the
			// filled part's right edge. The full colour range therefore spans the fill at any
			// progress, with Clamp beyond it.
			using (SKPaint progressPaint = new SKPaint { IsAntialias = true, Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(progressWidth, 0), new[] { ProgressEndColor.ToSKColor(), ProgressStartColor.ToSKColor() }, new[] { 0f, 1f }, SKShaderTileMode.Clamp) })
			{
				canvas.DrawRoundRect(progressBarRect, progressPaint);
			}
		}
	}
}
