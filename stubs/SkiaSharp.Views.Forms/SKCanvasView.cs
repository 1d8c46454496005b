// Stand-in of SkiaSharp.Views.Forms.SKCanvasView: paints on a SkiaSharp raster surface of the view's pixel size whenever it is sized or invalidated.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View, ISKCanvasViewController
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public bool EnableTouchEvents { get; set; }

        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// Paints at once on a new raster surface that is disposed when the handlers return,
        /// whereas SkiaSharp's view only asks the platform to redraw later.
        /// </summary>
        public void InvalidateSurface()
        {
            var density = Device.Info.ScalingFactor;
            var info = new SKImageInfo((int)Math.Ceiling(Width * density), (int)Math.Ceiling(Height * density));
            if (info.Width <= 0 || info.Height <= 0)
                return;

            CanvasSize = new SKSize(info.Width, info.Height);
            using (var surface = SKSurface.Create(info))
            {
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected virtual void OnTouch(SKTouchEventArgs e)
        {
        }

        void ISKCanvasViewController.OnTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
                OnTouch(e);
        }
    }

    /// <summary>
    /// What the platform calls on the view: a touch at a point in canvas pixels.
    /// </summary>
    public interface ISKCanvasViewController
    {
        void OnTouch(SKTouchEventArgs e);
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(SKPoint location)
        {
            Location = location;
        }

        public SKPoint Location { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
