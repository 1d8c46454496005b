/*
 * Canvas view that fills a centered, antialiased circle in the bindable Color over its
 * BackgroundColor, and repaints whenever Color changes.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.SkiaSharForms
{
    public class SkiaCircle : SKCanvasView
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SkiaCircle),
            Color.Transparent, propertyChanged: OnPropertyChanged);

        public Color Color
        {
            get => (Color) GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;

            canvas.Clear(BackgroundColor.ToSKColor());

            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                IsAntialias = true,
                Color = Color.ToSKColor()
            };

            // Uses pixel dimensions with integer halving. A 101x60 surface gives radius 30
            // centered at (50, 30), so the circle fits the shorter side.
            var radius = Math.Min(info.Width / 2, info.Height / 2);
            
            canvas.DrawCircle(info.Width / 2, info.Height / 2, radius, paint);
        }

        /// <summary>
        /// Invalidating the surface schedules OnPaintSurface, so the new color is drawn on the next
        /// paint.
        /// </summary>
        private static void OnPropertyChanged(BindableObject bindable, object oldVal, object newVal)
        {
            (bindable as SkiaCircle)?.InvalidateSurface();
        }
    }
}
