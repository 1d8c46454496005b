using QuoteTest.Scripts.Utilities;
using SkiaSharp;

namespace QuoteTest.Droid.Scripts
{
    /// <summary>
    /// Loads the labels' font (Montserrat Bold) from the app's assets.
    /// </summary>
    public class AndroidAssetHelper : IAssetHelper
    {
        const string FontFile = "Montserrat-Bold.ttf";

        public SKTypeface GetSkiaTypefaceFromAssetFont()
        {
            using (var stream = Android.App.Application.Context.Assets.Open(FontFile))
            {
                return SKTypeface.FromStream(stream);
            }
        }
    }
}
