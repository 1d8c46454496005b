/*
 * Opens URLs through Xamarin.Essentials in system-preferred browser mode and builds query strings
 * one parameter at a time.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Essentials;

namespace QuoteTest.Scripts.Utilities.Browser
{
    public static class InAppBrowser
    {
        public static Task OpenUrl(string url)
        {
            try
            {
                return Xamarin.Essentials.Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, $"Failed to open url = {url}");
                // A synchronous failure returns null rather than a Task; exceptions raised later
                // inside the returned Task are not caught here.
                return null;
            }
        }

        /// <summary>
        /// Example: AddParameters("x", "name", "a b", true) gives "x?name=a_b". Only spaces are
        /// replaced; no other character is escaped.
        /// </summary>
        public static string AddParameters(string url, string parameterName, string parameterValue, bool isFirst)
        {
            if (isFirst)
            {
                url += "?";
            } else
            {
                url += "&";
            }

            url += parameterName + "=" + parameterValue.Replace(" ", "_");

            return url;
        }
    }
}
