/*
 * Fills placeholders with string.Format. On a format error, such as "{1}" with one argument or
 * null text, it reports through AnalyticsTracker.TrackError and returns the text unchanged.
 */
using System;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class StringExtensions
    {
        public static string SwapPlaceholders(this string text, params object[] args)
        {
            try
            {
                return string.Format(text, args);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, $"Failed to swap placeholders for string {text}");
            }
            return text;
        }
    }
}
