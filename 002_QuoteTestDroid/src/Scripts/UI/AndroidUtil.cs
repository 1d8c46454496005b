namespace QuoteTest.Droid.Scripts.UI
{
    public static class AndroidUtil
    {
        /// <summary>
        /// The status bar height in density-independent units, from the system dimension.
        /// </summary>
        public static double GetStatusBarHeight()
        {
            var resources = Android.App.Application.Context.Resources;
            var resourceId = resources.GetIdentifier("status_bar_height", "dimen", "android");
            return resourceId > 0 ? resources.GetDimensionPixelSize(resourceId) / resources.DisplayMetrics.Density : 0;
        }
    }
}
