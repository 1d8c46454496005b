/*
 * Draws a ring progress indicator in the largest centred square of the canvas. The ring is built
 * in two passes through the same helpers: first a full ring in the placeholder colour, then the
 * progress arc on top with a sweep gradient from the start and end colours. Both arcs begin at the
 * top and run clockwise.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.ProgressBar
{
	public class CircularProgressBar : BaseProgressBar
	{
		/// <summary>
		/// Skia measures angles clockwise from three o'clock, so -90 starts the arc at twelve
		/// o'clock.
		/// </summary>
		private const float StartAngle = -90;
		private const float SweepAngle = 360;

		protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
		{
			// get the info and canvas
			var info = args.Info;
			var canvas = args.Surface.Canvas;
			// Side of the square. On a 300×200 canvas it is 200, and the translate below shifts
			// drawing by (50, 0) to centre the square.
			var min = Math.Min(info.Width, info.Height);

			// center along the longer side
			canvas.Translate((info.Width - min) / 2, (info.Height - min) / 2);
			canvas.Clear();

			// set up drawing tools
			canvas.Save();
			canvas.RotateDegrees(0, min / 2, min / 2);

			// Passing progress 1 draws the full 360-degree ring underneath. Three identical
			// colours make the gradient a solid colour.
			DrawProgressCircle(info, canvas, 1, new[] { ProgressBarPlaceholderColor.ToSKColor(), ProgressBarPlaceholderColor.ToSKColor(), ProgressBarPlaceholderColor.ToSKColor() });

			DrawProgressCircle(info, canvas, Progress, new[] { ProgressStartColor.ToSKColor(), ProgressEndColor.ToSKColor(), ProgressStartColor.ToSKColor() });

			canvas.Restore();
		}

		private void DrawProgressCircle(SKImageInfo info, SKCanvas canvas, float progress, SKColor[] gradientColors)
		{
			// Arc length in degrees: 0.5 gives 180.
			float sweepGradient = SweepAngle * progress;

			var min = Math.Min(info.Width, info.Height);

			// Gradient stops for progress 0.5: -0.25, then (−90+180+1)/360 ≈ 0.253, then 92/360 ≈
			// 0.256.
			SKShader gradient = SKShader.CreateSweepGradient(
				center: new SKPoint(min / 2, min / 2),
				colors: gradientColors,
				colorPos: new float[] { -.25f, (StartAngle + sweepGradient + 1) / SweepAngle, (StartAngle + sweepGradient + 2) / SweepAngle });

			SKPaint paint = new SKPaint
			{
				Shader = gradient,
				StrokeWidth = StrokeWidth,
				IsStroke = true,
				IsAntialias = true,
				StrokeCap = SKStrokeCap.Round
			};

			DrawCircle(info, canvas, paint, sweepGradient);
		}

		private void DrawCircle(SKImageInfo info, SKCanvas canvas, SKPaint paint, float angle)
		{
			var min = Math.Min(info.Width, info.Height);

			var centerX = min / 2;
			var centerY = min / 2;

			using (SKPath path = new SKPath())
			{
				// The rectangle is inset by the full stroke width. Because the stroke is centred
				// on the path, this leaves half a stroke of margin outside the ring for the round
				// caps.
				var rect = new SKRect(
					StrokeWidth,
					StrokeWidth,
					min - StrokeWidth,
					min - StrokeWidth);

				path.AddArc(rect, StartAngle, angle);
				canvas.DrawPath(path, paint);
			}
		}
	}
}
