/*
 * Fills a SkiaUtils path covering the whole canvas with Color, using the CornerRadius thickness.
 * When DrawBorder is set, it strokes the same path on top in BorderColor. Instead of per-property
 * callbacks, an OnPropertyChanged override repaints whenever one of its five properties changes by
 * name.
 */
using QuoteTest.Scripts.Utilities.SkiaSharForms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.SkiaForms
{
	public class SkiaRect : SKCanvasView
	{
		/// <summary>
		/// Passed unchanged to SkiaUtils.CreatePath for both the fill and the border.
		/// </summary>
		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
			"CornerRadius",
			typeof(Thickness),
			typeof(SkiaRect),
			new Thickness(0));

		public static readonly BindableProperty ColorProperty = BindableProperty.Create(
			"Color",
			typeof(Color),
			typeof(SkiaRect));

		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			"BorderColor",
			typeof(Color),
			typeof(SkiaRect));

		/// <summary>
		/// No default is given; a bool bindable property then defaults to false, so the border is
		/// off until set.
		/// </summary>
		public static readonly BindableProperty DrawBorderProperty = BindableProperty.Create(
			"DrawBorder",
			typeof(bool),
			typeof(SkiaRect));

		/// <summary>
		/// Stroke width in canvas pixels, default 2; it is not scaled from view units.
		/// </summary>
		public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
			"BorderWidth",
			typeof(float),
			typeof(SkiaRect),
			2F);

		public Thickness CornerRadius
		{
			get => (Thickness)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}

		public Color Color
		{
			get => (Color)GetValue(ColorProperty);
			set => SetValue(ColorProperty, value);
		}

		public Color BorderColor
		{
			get => (Color)GetValue(BorderColorProperty);
			set => SetValue(BorderColorProperty, value);
		}

		public float BorderWidth
		{
			get => (float)GetValue(BorderWidthProperty);
			set => SetValue(BorderWidthProperty, value);
		}

		public bool DrawBorder
		{
			get => (bool)GetValue(DrawBorderProperty);
			set => SetValue(DrawBorderProperty, value);
		}

		/// <summary>
		/// Matches by property name, so any change to one of these five triggers InvalidateSurface
		/// and all other properties are ignored. A null name matches none of them.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (BorderColorProperty.PropertyName.Equals(propertyName)
				|| ColorProperty.PropertyName.Equals(propertyName)
				|| DrawBorderProperty.PropertyName.Equals(propertyName)
				|| BorderWidthProperty.PropertyName.Equals(propertyName)
				|| CornerRadiusProperty.PropertyName.Equals(propertyName))
			{
				InvalidateSurface();
			}
		}

		protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
		{
			base.OnPaintSurface(e);

			SKCanvas canvas = e.Surface.Canvas;
			int maxX = e.Info.Width;
			int maxY = e.Info.Height;

			// Clearing to transparent lets areas outside the path show what is behind the view.
			canvas.Clear(SKColors.Transparent);

			using (SKPaint paint = new SKPaint())
			{
				paint.Style = SKPaintStyle.Fill;
				paint.Color = Color.ToSKColor();
				paint.IsAntialias = true;

				SKPath path = SkiaUtils.CreatePath(0, 0, maxX, maxY, CornerRadius);

				canvas.DrawPath(path, paint);
			}

			// The border is drawn after the fill so it covers the fill's edge.
			if (DrawBorder)
			{
				using (SKPaint paint = new SKPaint())
				{
					paint.Style = SKPaintStyle.Stroke;
					paint.Color = BorderColor.ToSKColor();
					paint.IsAntialias = true;
					paint.StrokeWidth = BorderWidth;

					// Rebuilt with the same arguments, so the border follows the fill's outline.
					SKPath path = SkiaUtils.CreatePath(0, 0, maxX, maxY, CornerRadius);

					canvas.DrawPath(path, paint);
				}
			}
		}
	}
}
