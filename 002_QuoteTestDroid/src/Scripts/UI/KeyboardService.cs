using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using QuoteTest.Scripts.Utilities.Keyboard;

namespace QuoteTest.Droid.Scripts.UI
{
    /// <summary>
    /// Tells whether the soft keyboard is up, from the activity's input method manager.
    /// </summary>
    public class KeyboardService : IKeyboardService
    {
        /// <summary>
        /// Static because DependencyService keeps one instance per requested type: MainActivity
        /// initializes the KeyboardService one, shared code asks the IKeyboardService one.
        /// </summary>
        static InputMethodManager inputMethodManager;

        public void Init(Activity activity)
        {
            inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
        }

        public bool IsOpen()
        {
            return inputMethodManager != null && inputMethodManager.IsAcceptingText;
        }
    }
}
