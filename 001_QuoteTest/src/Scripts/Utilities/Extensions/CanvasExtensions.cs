/*
 * SkiaSharp helpers that draw a stroked line coloured by a two-stop linear gradient, and a filled
 * point shaped as a circle or a square centred on a location. The shader and paint are disposed
 * after each draw.
 */
using SkiaSharp;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class CanvasExtensions
    {
        public static void DrawGradientLine(this SKCanvas canvas, SKPoint startPoint, SKColor startColor, SKPoint endPoint, SKColor endColor, float size)
        {
            // The gradient spans the same two points as the line. Null positions spread the two
            // colours evenly, and Clamp holds the end colours beyond them.
            using (var gradient = SKShader.CreateLinearGradient(startPoint, endPoint, new SKColor[] { startColor, endColor }, null, SKShaderTileMode.Clamp))
            using (var strokePaint = new SKPaint() { Style = SKPaintStyle.Stroke, StrokeWidth = size, Shader = gradient, IsAntialias = true })
            {
                canvas.DrawLine(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y, strokePaint);
            }
        }

        public static void DrawPoint(this SKCanvas canvas, SKPoint point, SKColor color, float size, bool isCircle)
        {
            using (var strokePaint = new SKPaint() { Style = SKPaintStyle.Fill, IsAntialias = true, Color = color })
            {
                if (isCircle)
                {
                    strokePaint.IsAntialias = true;
                    // Size is used as a diameter: size 10 gives radius 5.
                    canvas.DrawCircle(point.X, point.Y, size / 2.0f, strokePaint);
                }
                else
                {
                    // Square of side size centred on the point: point (20,20) with size 10 covers
                    // (15,15) to (25,25).
                    canvas.DrawRect(SKRect.Create(point.X - size / 2.0f, point.Y - size / 2.0f, size, size), strokePaint);
                }
            }
        }
    }
}
