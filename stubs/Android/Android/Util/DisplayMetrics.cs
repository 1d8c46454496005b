// Stand-in of the Android host: DisplayMetrics (a 1080x2340 phone at density 2.75).
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.75f;

        public float ScaledDensity { get; set; } = 2.75f;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 2340;

        /// <summary>
        /// Copies only these four values, unlike Android, whose SetTo also copies DensityDpi, Xdpi
        /// and Ydpi.
        /// </summary>
        public void SetTo(DisplayMetrics o)
        {
            Density = o.Density;
            ScaledDensity = o.ScaledDensity;
            WidthPixels = o.WidthPixels;
            HeightPixels = o.HeightPixels;
        }
    }
}
