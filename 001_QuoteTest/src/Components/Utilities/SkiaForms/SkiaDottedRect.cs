/*
 * Draws a dashed outline in Color along a path that SkiaUtils builds from the canvas's pixel width
 * and height. The canvas is cleared to transparent on each paint.
 */
using QuoteTest.Scripts.Utilities.SkiaSharForms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.SkiaForms
{
	public class SkiaDottedRect : SKCanvasView
	{
		public Thickness CornerRadius { get; set; } = new Thickness(0);

		public static readonly BindableProperty ColorProperty = BindableProperty.Create(
			"Color",
			typeof(Color),
			typeof(SkiaRect));

		public Color Color
		{
			get => (Color)GetValue(ColorProperty);
			set => SetValue(ColorProperty, value);
		}

		protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
		{
			base.OnPaintSurface(e);

			SKCanvas canvas = e.Surface.Canvas;
			int maxX = e.Info.Width;
			int maxY = e.Info.Height;

			canvas.Clear(SKColors.Transparent);

			// A 10-pixel stroke with 20-pixel dashes and 20-pixel gaps. The pattern period is
			// 20+20=40, so a phase of 40 shifts it by exactly one period.
			using (SKPaint paint = new SKPaint
			{
				Style = SKPaintStyle.Stroke,
				StrokeWidth = 10f,
				Color = Color.ToSKColor(),
				IsAntialias = true,
				PathEffect = SKPathEffect.CreateDash(new float[] { 20, 20 }, 40) // 40 is a phase and it means how many pixels will be skipped when renderring the pattern
			})
			{
				// Corner argument 0 is passed directly; the CornerRadius property is not read
				// here.
				SKPath path = SkiaUtils.CreatePath(0, 0, maxX, maxY, 0);

				canvas.DrawPath(path, paint);
			}
		}
	}
}
