/*
 * Exposes the platform IKeyboardService through a lazy DependencyService lookup cached in a static
 * field. Service is null while no implementation is registered, and a null result is looked up
 * again on the next access.
 */
using QuoteTest.Scripts.Utilities.Keyboard;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Keyboard
{
    public class KeyboardService
    {
        private static IKeyboardService keyboardService;

        public static IKeyboardService Service
        {
            get
            {
                if (keyboardService == null)
                {
                    keyboardService = DependencyService.Get<IKeyboardService>();
                }
                return keyboardService;
            }
        }
    }
}
