/*
 * Screen geometry helpers for placing popups and scaling layouts. Platform-specific frame,
 * coordinate and status-bar queries go through an IViewUtility resolved once from
 * DependencyService. The other helpers compute from Xamarin.Essentials display info and the Forms
 * view tree. Frames and anchor points are multiplied by the product of Scale and ScaleX or ScaleY
 * over the view and its View ancestors, so scaling applied by parents shows in the result.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities
{
    public static class ViewUtility
    {
        /// <summary>
        /// Cached platform implementation, filled on first use by Get.
        /// </summary>
        private static IViewUtility viewUtility;

        private static IViewUtility Get
        {
            get
            {
                if (viewUtility == null)
                {
                    viewUtility = DependencyService.Get<IViewUtility>();
                }
                return viewUtility;
            }
        }

        /// <summary>
        /// Design reference width on iPad; other devices use 375.
        /// </summary>
        private const double MadeForWidthIpad = 550;

        public static double MadeForWidth
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
                {
                    return MadeForWidthIpad;
                }

                return 375;
            }
        }

        /// <returns> The scale to be used for all text on the device: doubled on tablets. </returns>
        public static double GetFontScale()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                return 2.0;
            }

            return 1.0;
        }

        /// <summary>
        /// Ratio of the actual width to the design width, e.g. 750 on a phone gives 750 / 375 = 2.
        /// Outside the iPad branch, a zero or negative width yields 1.
        /// </summary>
        public static double CalculateScaleForWidth(this double width)
        {
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {
                return width / MadeForWidthIpad;
            }

            var result = width / MadeForWidth;
            if (result <= 0) result = 1;
            return result;
        }

        /// <returns> The screen coordinates of the element, used for popups to show up near the actually located element. </returns>
        public static Coordinates GetScreenCoordinates(VisualElement view)
        {
            return Get.GetScreenCoordinates(view);
        }

        /// <returns> The screen width in device-independent units. </returns>
        public static double GetScreenWidth()
        {
            // MainDisplayInfo reports pixels, and dividing by Density converts to
            // device-independent units, e.g. 1080 px at density 3 gives 360.
            return DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        }

        /// <returns> The screen height in device-independent units. </returns>
        public static double GetScreenHeight()
        {
            return DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
        }

        public static Rectangle GetScreenFrame(this VisualElement view)
        {
            try
            {
                // The platform frame is taken unscaled, so its width and height are multiplied by
                // the accumulated scales while X and Y are kept as reported.
                Rectangle rect = Get.GetScreenFrame(view);
                double scaleX = FindMyGlobalScaleX(view);
                double scaleY = FindMyGlobalScaleY(view);
                return new Rectangle(rect.X, rect.Y, rect.Width * scaleX, rect.Height * scaleY);
            }
            catch (Exception)
            {
                (double x, double y) = GetScreenCoordinatesWithFormsLayout(view);
                double scaleX = FindMyGlobalScaleX(view);
                double scaleY = FindMyGlobalScaleY(view);
                return new Rectangle(x, y, view.Width * scaleX, view.Height * scaleY);
            }
        }

        // Does not calculate scaling, used internally.
        private static (double x, double y) GetScreenCoordinatesWithFormsLayout(VisualElement view)
        {
            double x = view.X;
            double y = view.Y;
            // Adds the X and Y of each ancestor up to the one whose parent is the App, so the sum
            // is relative to the root element.
            if (view.Parent.GetType() != typeof(App))
            {
                VisualElement lastParent = (VisualElement)view.Parent;
                while (lastParent != null)
                {
                    x += lastParent.X;
                    y += lastParent.Y;

                    if (lastParent.Parent.GetType() == typeof(App))
                    {
                        lastParent = null;
                    }
                    else
                    {
                        lastParent = (VisualElement)lastParent.Parent;
                    }
                }
            }

            return (x, y);
        }

        public static Coordinates GetAnchorPointScreenCoordinates(this Rectangle rectangle, AnchorPoint anchorPoint)
        {
            // Uses scale 1, so the rectangle's size is taken as it is.
            return GetAnchorPointScreenCoordinates(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, anchorPoint);
        }

        public static double GetStatusBarHeight()
        {
            return Get.GetStatusBarHeight();
        }

        public static Coordinates GetAnchorPointScreenCoordinates(VisualElement view, AnchorPoint anchorPoint)
        {
            // Unlike GetScreenFrame there is no fallback, so an exception from the platform call
            // propagates.
            Rectangle frame = Get.GetScreenFrame(view);
            return GetAnchorPointScreenCoordinates(frame.X, frame.Y, frame.Width, frame.Height, anchorPoint, FindMyGlobalScaleX(view), FindMyGlobalScaleY(view));
        }

        public static Coordinates GetAnchorPointScreenCoordinates(double x, double y, double width, double height, AnchorPoint anchorPoint, double scaleX = 1, double scaleY = 1)
        {
            Coordinates anchorMultiplier = GetAnchorDimensionMultiplier(anchorPoint);

            // E.g. BottomCenter on a frame at (10, 20) sized 100 by 40 with scale 1 gives (10 +
            // 0.5 * 100, 20 + 1 * 40) = (60, 60).
            double anchorX = x + anchorMultiplier.X * width * scaleX;
            double anchorY = y + anchorMultiplier.Y * height * scaleY;

            return new Coordinates { X = anchorX, Y = anchorY };
        }
        
        /// <summary>
        /// Go up the view hierarchy and calculate multiplication of all scales of parents.
        /// </summary>
        public static double FindMyGlobalScaleX(VisualElement view)
        {
            double scale = 1.0f;
            VisualElement temp = view;
            while (temp != null)
            {
                // Each level contributes Scale times ScaleX, e.g. a view with ScaleX 0.5 inside a
                // parent with Scale 2 yields 1.0.
                scale = scale * temp.Scale * temp.ScaleX;
                // Stops at the first parent that is not a View, such as a Page, and that parent's
                // scale is not included.
                temp = temp.Parent as View;
            }

            return scale;
        }
        
        /// <summary>
        /// Go up the view hierarchy and calculate multiplication of all scales of parents.
        /// </summary>
        public static double FindMyGlobalScaleY(VisualElement view)
        {
            double scale = 1.0f;
            VisualElement temp = view;
            while (temp != null)
            {
                // Same walk as FindMyGlobalScaleX, but with ScaleY.
                scale = scale * temp.Scale * temp.ScaleY;
                temp = temp.Parent as View;
            }

            return scale;
        }

        private static Coordinates GetAnchorDimensionMultiplier(AnchorPoint anchorPoint)
        {
            switch (anchorPoint)
            {
                case AnchorPoint.BottomCenter:
                    return new Coordinates(0.5, 1);
                case AnchorPoint.BottomLeft:
                    return new Coordinates(0, 1);
                case AnchorPoint.BottomRight:
                    return new Coordinates(1, 1);
                case AnchorPoint.TopCenter:
                    return new Coordinates(0.5, 0);
                case AnchorPoint.TopLeft:
                    return new Coordinates(0, 0);
                case AnchorPoint.TopRight:
                    return new Coordinates(1, 0);
                case AnchorPoint.LeftCenter:
                    return new Coordinates(0, 0.5);
                case AnchorPoint.RightCenter:
                    return new Coordinates(1, 0.5);
                // Unlisted anchor points fall back to the top-left corner.
                default:
                    return new Coordinates(0, 0);
            }
        }
    }

    /// <summary>
    /// Plain pair of screen coordinates, and as a value type each copy is independent.
    /// </summary>
    public struct Coordinates
    {
        public double X;
        public double Y;

        public Coordinates(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
