/*
 * Exposes one IPlatformSettings implementation from the Xamarin.Forms DependencyService, fetched
 * on first access and reused afterward unless that lookup returned null.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Platform
{
    public class PlatformConfiguration
    {
        private static IPlatformSettings settings;

        public static IPlatformSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = DependencyService.Get<IPlatformSettings>();
                }

                return settings;
            }
        }
    }
}
