/*
 * Turns a small markup into a FormattedString for a Xamarin.Forms Label: text between "**" pairs
 * becomes bold, text between "_" pairs italic, and the rest plain. Every span copies font size,
 * family and color from the owning label through CreateSpanForLabel. A SkiaSharp typeface for
 * drawing label text is also resolved once per platform and cached.
 */
using System;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using SkiaSharp;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.Labels
{
    public static class LabelUtils
    {
        /// <summary>
        /// Cache for LabelTypeface; it stays null until the first read on Android or iOS.
        /// </summary>
        private static SKTypeface labelTypeface;
        public static FormattedString GetFormattedString(string text, Xamarin.Forms.Label ownerLabel)
        {
            var boldMarkup = "**";
            var italicMarkup = "_";

            var formattedString = new FormattedString();
            var remainingText = text;
            // Each pass takes the plain text before the nearest marker plus one marked run. For "a
            // **b** c", bold is at index 2 and there is no "_", so the spans are plain "a ", bold
            // "b", then plain " c". A remainder that is empty or only whitespace ends the loop, so
            // trailing whitespace after the last closing marker is not emitted.
            while (!string.IsNullOrWhiteSpace(remainingText))
            {
                try
                {
                    int indexBold = remainingText.IndexOf(boldMarkup);
                    int indexItalic = remainingText.IndexOf(italicMarkup);
                    // The marker that appears first wins, and the other kind inside its run stays
                    // literal, so "**a_b**" gives the single bold span "a_b".
                    if (indexItalic >= 0 &&
                        (indexItalic < indexBold || indexBold < 0))
                    {
                        // ITALIC
                        if (indexItalic > 0)
                        {
                            string span = remainingText.Substring(0, indexItalic);
                            formattedString.Spans.Add(CreateSpanForLabel(span, ownerLabel));
                        }
                        remainingText = remainingText.Substring(indexItalic + 1);
                        int nextIndexItalic = remainingText.IndexOf(italicMarkup);
                        // With no closing "_", IndexOf returns -1 and Substring throws, which
                        // sends the whole text to the catch block below.
                        string boldText = remainingText.Substring(0, nextIndexItalic);
                        formattedString.Spans.Add(CreateSpanForLabel(boldText, ownerLabel, FontAttributes.Italic));
                        remainingText = remainingText.Substring(nextIndexItalic + 1);
                    }
                    else if (indexBold >= 0)
                    {
                        // BOLD
                        if (indexBold > 0)
                        {
                            string span = remainingText.Substring(0, indexBold);
                            formattedString.Spans.Add(CreateSpanForLabel(span, ownerLabel));
                        }
                        remainingText = remainingText.Substring(indexBold + 2);
                        int nextIndexBold = remainingText.IndexOf(boldMarkup);
                        string boldText = remainingText.Substring(0, nextIndexBold);
                        formattedString.Spans.Add(CreateSpanForLabel(boldText, ownerLabel, FontAttributes.Bold));
                        remainingText = remainingText.Substring(nextIndexBold + 2);
                    }
                    else
                    {
                        // NO MORE MARKUPS
                        formattedString.Spans.Add(CreateSpanForLabel(remainingText, ownerLabel));
                        break; // No More Spans
                    }
                }
                catch (Exception ex)
                {
                    // On any parse failure the spans built so far are dropped and the original
                    // text is shown as one plain span.
                    formattedString = new FormattedString();
                    formattedString.Spans.Add(CreateSpanForLabel(text, ownerLabel));
                    Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(ex, "Failed to markdown text = " + text);
                    break;
                }
            }

            return formattedString;
        }

        public static Span CreateSpanForLabel(string text, Xamarin.Forms.Label ownerLabel, FontAttributes fontAttributes = FontAttributes.None)
        {
            return new Span()
            {
                Text = text,
                FontSize = ownerLabel.FontSize,
                FontFamily = ownerLabel.FontFamily,
                FontAttributes = fontAttributes,
                TextColor = ownerLabel.TextColor
            };
        }

        public static SKTypeface LabelTypeface
        {
            get
            {
                if (labelTypeface == null)
                {
                    // On Android the typeface comes from the IAssetHelper resolved through
                    // DependencyService, and on iOS it is the bold upright Montserrat family. On
                    // other platforms the field stays null, so null is returned and the lookup
                    // repeats on each read.
                    if (Device.RuntimePlatform == "Android")
                    {
                        labelTypeface = DependencyService.Get<IAssetHelper>().GetSkiaTypefaceFromAssetFont();
                    }
                    if (Device.RuntimePlatform == "iOS")
                    {
                        labelTypeface = SKTypeface.FromFamilyName("Montserrat", new SKFontStyle(SKFontStyleWeight.Bold, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright));
                    }
                }
                return labelTypeface;
            }
        }
    }
}
