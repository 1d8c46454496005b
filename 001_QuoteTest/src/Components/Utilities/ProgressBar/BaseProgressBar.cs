/*
 * Abstract SkiaSharp canvas view that holds the stroke width, progress value and three colours
 * shared by the progress bar views; subclasses do all the drawing in OnPaintSurface. Every
 * bindable property here is registered with the same static callback, so any change calls
 * InvalidateSurface and the subclass repaints with the new values. AnimateProgress drives the same
 * path: each animation frame sets Progress, which fires the callback and redraws, so no separate
 * redraw step is needed.
 */
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.TizenSpecific;

namespace QuoteTest.Components.Utilities.ProgressBar
{
	public abstract class BaseProgressBar : SKCanvasView
	{
		/// <summary>
		/// Stroke thickness in canvas pixels, default 10, read by subclasses when they build their
		/// paints and rectangles.
		/// </summary>
		public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(
			"StrokeWidth",
			typeof(float),
			typeof(CircularProgressBar),
			10F,
			BindingMode.OneWay,
			propertyChanged: OnPropertyChanged);

		/// <summary>
		/// Progress as a fraction where 1 is complete; subclasses multiply it by 360 degrees or by
		/// the pixel width, so 0.25 gives a 90-degree arc or a quarter-width bar.
		/// </summary>
		public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
			"Progress",
			typeof(float),
			typeof(CircularProgressBar),
			0F,
			BindingMode.OneWay,
			propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty ProgressStartColorProperty = BindableProperty.Create(
			"ProgressStartColor",
			typeof(Color),
			typeof(CircularProgressBar),
			Color.Blue,
			propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty ProgressEndColorProperty = BindableProperty.Create(
			"ProgressEndColor",
			typeof(Color),
			typeof(CircularProgressBar),
			Color.Red,
			BindingMode.OneWay,
			propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty ProgressBarPlaceholderColorProperty = BindableProperty.Create(
			"ProgressBarPlaceholderColor",
			typeof(Color),
			typeof(CircularProgressBar),
			Color.Gray,
			BindingMode.OneWay,
			propertyChanged: OnPropertyChanged);

		/// <summary>
		/// Length of AnimateProgress in milliseconds.
		/// </summary>
		public uint AnimationDuration { get; set; } = 1000;

		public Easing AnimationEasing { get; set; } = Xamarin.Forms.Easing.SinOut;

		public float StrokeWidth
		{
			get => (float)GetValue(StrokeWidthProperty);
			set => SetValue(StrokeWidthProperty, value);
		}

		public float Progress
		{
			get => (float)GetValue(ProgressProperty);
			set => SetValue(ProgressProperty, value);
		}

		public Color ProgressStartColor
		{
			get => (Color)GetValue(ProgressStartColorProperty);
			set => SetValue(ProgressStartColorProperty, value);
		}

		public Color ProgressEndColor
		{
			get => (Color)GetValue(ProgressEndColorProperty);
			set => SetValue(ProgressEndColorProperty, value);
		}

		public Color ProgressBarPlaceholderColor
		{
			get => (Color)GetValue(ProgressBarPlaceholderColorProperty);
			set => SetValue(ProgressBarPlaceholderColorProperty, value);
		}

		/// <summary>
		/// CancelAnimations runs first, so a second call replaces the running tween, which starts
		/// from whatever Progress has reached. Frames come every 16 ms. The task's result is the
		/// cancelled flag that Commit passes to its finished callback, so it is true when another
		/// call interrupts the animation.
		/// </summary>
		public Task<bool> AnimateProgress(float to)
		{
			this.CancelAnimations();

			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

			new Animation(y => Progress = (float)y, Progress, to)
				.Commit(this, "ProgressAnimation", 16, AnimationDuration, AnimationEasing, (d, b) => tcs.SetResult(b));

			return tcs.Task;
		}

		/// <summary>
		/// Shared by every property above; the 'as' cast makes it do nothing for objects that are
		/// not progress bars.
		/// </summary>
		private static void OnPropertyChanged(BindableObject bindable, object oldVal, object newVal)
		{
			(bindable as BaseProgressBar)?.InvalidateSurface();
		}
	}
}
