/*
 * Gets a SkiaSharp typeface built from an asset font.
 */
using SkiaSharp;

namespace QuoteTest.Scripts.Utilities
{
    public interface IAssetHelper
    {
        SKTypeface GetSkiaTypefaceFromAssetFont();
    }
}
