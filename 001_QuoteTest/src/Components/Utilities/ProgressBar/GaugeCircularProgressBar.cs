/*
 * Ring gauge drawn on its own canvas view. It does not inherit the shared base, and only Progress
 * and AnimateProgress trigger repaints. Each paint draws a base ring, then a progress arc of
 * progress × SweepAngle. When progress reaches 1 or more, it also draws a short arc for the
 * fractional part, with an optional drop shadow, plus a covering arc. Two colours are bindable
 * properties; the angles, stroke, shadow switch and animation settings are plain properties.
 */
using Acr.UserDialogs;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

using System;
using System.Threading.Tasks;

namespace QuoteTest.Components.Utilities.ProgressBar
{
	public class GaugeCircularProgressBar : SKCanvasView
	{
		/// <summary>
		/// 270 degrees is twelve o'clock in Skia's clockwise angles.
		/// </summary>
		public float StartAngle { get; set; } = 270;
		public float SweepAngle { get; set; } = 360;
		public float StrokeWidth { get; set; } = 70f;
		public bool DrawShadow { get; set; } = true;
		public uint AnimationDuration { get; set; } = 1000;
		public Easing AnimationEasing { get; set; } = Xamarin.Forms.Easing.SinOut;

		private float progress;
		public float Progress
		{
			get => progress;
			set
			{
				// Changes of 0.01 or less are discarded, not stored. Setting 0.505 when the value
				// is 0.5 leaves it at 0.5 with no repaint.
				if (Math.Abs(progress - value) > 0.01f)
				{
					progress = value;
					InvalidateSurface();
				}
			}
		}

		/// <summary>
		/// Writes the backing field directly, so every frame repaints even when a step is smaller
		/// than the setter's threshold.
		/// </summary>
		public Task AnimateProgress(float to)
		{
			this.CancelAnimations();

			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

			new Animation(y => {
				progress = (float)y;
				InvalidateSurface();
			}, progress, to)
			.Commit(this, "ProgressAnimation", 16, AnimationDuration, AnimationEasing, (d, b) => tcs.SetResult(b));

			return tcs.Task;
		}

		/// <summary>
		/// No default value or change callback is given, so changing a colour alone does not call
		/// InvalidateSurface here.
		/// </summary>
		public static readonly BindableProperty ProgressBaseColorProperty = BindableProperty.Create(
			"ProgressBaseColor",
			typeof(Color),
			typeof(GaugeCircularProgressBar));

		public Color ProgressBaseColor
		{
			get => (Color)GetValue(ProgressBaseColorProperty);
			set => SetValue(ProgressBaseColorProperty, value);
		}

		public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(
			"ProgressColor",
			typeof(Color),
			typeof(GaugeCircularProgressBar));

		public Color ProgressColor
		{
			get => (Color)GetValue(ProgressColorProperty);
			set => SetValue(ProgressColorProperty, value);
		}

		protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
		{
			base.OnPaintSurface(args);

			// get the info and canvas
			var info = args.Info;
			var canvas = args.Surface.Canvas;

			canvas.Clear();

			SKPaint basePaint = new SKPaint
			{
				Style = SKPaintStyle.Stroke,
				IsAntialias = true,
				Color = ProgressBaseColor.ToSKColor(),
				StrokeWidth = StrokeWidth,
				StrokeCap = SKStrokeCap.Round
			};
			SKPaint progressPaint = new SKPaint
			{
				Style = SKPaintStyle.Stroke,
				IsAntialias = true,
				Color = ProgressColor.ToSKColor(),
				StrokeWidth = StrokeWidth,
				StrokeCap = SKStrokeCap.Round
			};

			// Inset by half the stroke so the stroke's outer edge meets the view bounds. The full
			// width and height are used, so a non-square view draws an ellipse.
			SKRect rect = new SKRect(
				StrokeWidth / 2,
				StrokeWidth / 2,
				info.Width - StrokeWidth / 2,
				info.Height - StrokeWidth / 2);

			SKPath basePath = new SKPath();
			basePath.AddArc(rect, StartAngle, SweepAngle);
			canvas.DrawPath(basePath, basePaint);

			SKPath progressPath = new SKPath();
			progressPath.AddArc(rect, StartAngle, progress * SweepAngle);
			canvas.DrawPath(progressPath, progressPaint);

			// if round
			if (progress >= 1)
			{
				// shadow
				SKPaint shadowPaint = new SKPaint
				{
					Style = SKPaintStyle.Stroke,
					IsAntialias = true,
					Color = ProgressColor.ToSKColor(),
					StrokeWidth = StrokeWidth,
					StrokeCap = SKStrokeCap.Round
				};

				if (DrawShadow)
					shadowPaint.ImageFilter = SKImageFilter.CreateDropShadow(2.0f, 2.0f, 4f, 4f, SKColors.Black.WithAlpha(112));

				// Fractional part of the progress: 1.3 gives 0.3, which is a 108-degree arc.
				// Exactly 1 gives 0, which is raised to 0.01, a 3.6-degree arc.
				float end = progress - (int)progress;
				end = Math.Max(end, 0.01f); // otherwise the shadow will stretch to the whole width of the progress bar
				SKPath shadowPath = new SKPath();
				shadowPath.AddArc(rect, StartAngle, end * SweepAngle);
				canvas.DrawPath(shadowPath, shadowPaint);

				SKPaint roundPaint = new SKPaint
				{
					Style = SKPaintStyle.Stroke,
					IsAntialias = true,
					Color = ProgressColor.ToSKColor(),
					StrokeWidth = StrokeWidth,
					StrokeCap = SKStrokeCap.Round
				};

				SKPath roundPath = new SKPath();
				// Starts 5 degrees earlier with the same length, so it ends 5 degrees before the
				// shadow arc. It covers the shadow everywhere except near that end.
				roundPath.AddArc(rect, StartAngle - 5, end * SweepAngle);
				canvas.DrawPath(roundPath, roundPaint);

			}
		}
	}
}
