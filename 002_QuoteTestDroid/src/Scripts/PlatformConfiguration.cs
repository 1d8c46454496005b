using Android.Views;
using QuoteTest.Scripts.Platform;

namespace QuoteTest.Droid.Scripts
{
    /// <summary>
    /// Android's platform settings.
    /// </summary>
    public class PlatformConfiguration : IPlatformSettings
    {
        /// <summary>
        /// The system long-press timeout, in milliseconds.
        /// </summary>
        public long LongPressDuration => ViewConfiguration.LongPressTimeout;

        public bool EnabledBackgroundAnimation()
        {
            return true;
        }
    }
}
