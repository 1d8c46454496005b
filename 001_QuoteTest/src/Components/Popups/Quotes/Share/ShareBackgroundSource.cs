/*
 * Holds a share background's color, which defaults to transparent, its image source and a
 * liked-quote style flag.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Popups.Quotes.Share
{
    public class ShareBackgroundSource
    {
        public Color BackgroundColor = Color.Transparent;
        public string ImageSource;
        public bool LikedQuoteStyle;
    }
}
