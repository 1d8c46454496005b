/*
 * Exposes the platform IScreenshotService implementation, resolved through DependencyService on
 * each access.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Screenshot
{
    public class ScreenshotService
    {
        public static IScreenshotService Current => DependencyService.Get<IScreenshotService>();
    }
}
