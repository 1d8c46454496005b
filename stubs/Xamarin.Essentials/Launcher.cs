// Stand-in for Xamarin.Essentials Launcher and Browser: each opened link is recorded in Browser.OpenedLinks and printed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());

        public static Task OpenAsync(string uri) => Browser.Open("launcher", uri);
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static readonly List<string> OpenedLinks = new List<string>();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => Open("browser", uri);

        /// <summary>
        /// Opens nothing: it records and prints the link, where Xamarin.Essentials hands it to the
        /// system.
        /// </summary>
        internal static Task Open(string by, string uri)
        {
            OpenedLinks.Add(uri);
            Console.WriteLine($"[{by}] opened {uri}");
            return Task.CompletedTask;
        }
    }
}
