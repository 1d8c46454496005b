using System;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities
{
    /// <summary>
    /// One-second clock on the main thread for countdowns; it starts on first use.
    /// </summary>
    public static class Ticker
    {
        public static event Action Tick1Second;

        static Ticker()
        {
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Tick1Second?.Invoke();
                return true;
            });
        }

        /// <summary>
        /// Drops every listener, so nothing of a previous session keeps ticking.
        /// </summary>
        public static void Invalidate()
        {
            Tick1Second = null;
        }
    }
}
