/*
 * Skia helpers for Xamarin.Forms: a platform size scale and a rounded-rectangle path builder.
 * CreatePath treats each Thickness field as one corner's radius and traces the outline in relative
 * moves, so each straight span depends on the radii beside it.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.SkiaSharForms
{
    public static class SkiaUtils
    {
        /// <summary>
        /// Android values pass through unchanged; every other platform scales them to 60%, so 20
        /// becomes 12.
        /// </summary>
        public static float ToProperSize(this float value)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                return value;
            }

            return value * 0.6f;
        }
        
        public static SKPath CreatePath(float startX, float startY, float width, float height, Thickness cornerRadius)
        {
            var path = new SKPath();

            var radiusLeft = (float)cornerRadius.Left;
            var radiusTop = (float)cornerRadius.Top;
            var radiusRight = (float)cornerRadius.Right;
            var radiusBottom = (float)cornerRadius.Bottom;
            
            // Each span is the side length minus its two corner radii. Width 100 and height 50
            // with all radii 10 give 80-unit horizontal edges and 30-unit vertical edges. Radii
            // summing past a side make the span negative, so that edge runs backwards.
            var hSpaceLeft = width - radiusLeft - radiusTop;
            var hSpaceRight = width - radiusBottom - radiusRight;
            var vSpaceLeft = height - radiusLeft - radiusBottom;
            var vSpaceRight = height - radiusTop - radiusRight;
            
            // Starts on the right edge below the top-right corner, which uses radiusTop. The trace
            // then runs through Left (top-left), Bottom (bottom-left) and Right (bottom-right).
            path.MoveTo(startX + width, startY + radiusTop);

            if (radiusTop > 0f)
            {
                // Corners are quadratic curves with the control point at the sharp corner, not
                // circular arcs.
                path.RQuadTo(0f, -radiusTop, -radiusTop, -radiusTop);
            }
            else
            {
                path.RLineTo(0f, -radiusTop);
                path.RLineTo(-radiusTop, 0f);
            }

            path.RLineTo(-hSpaceLeft, 0f);

            if (radiusLeft > 0f)
            {
                path.RQuadTo(-radiusLeft, 0f, -radiusLeft, radiusLeft);
            }
            else
            {
                path.RLineTo(-radiusLeft, 0f);
                path.RLineTo(0f, radiusLeft);
            }

            path.RLineTo(0f, 0f + vSpaceLeft);

            if (radiusBottom > 0f)
            {
                path.RQuadTo(0f, radiusBottom, radiusBottom, radiusBottom);
            }
            else
            {
                path.RLineTo(0f, radiusBottom);
                path.RLineTo(radiusBottom, 0f);
            }

            path.RLineTo(hSpaceRight, 0f);

            if (radiusRight > 0f)
            {
                path.RQuadTo(radiusRight, 0f, radiusRight, -radiusRight);
            }
            else
            {
                path.RLineTo(radiusRight, 0f);
                path.RLineTo(0f, -radiusRight);
            }

            path.RLineTo(0f, -vSpaceRight);

            path.Close();
            
            return path;
        }
        
    }
}
