/*
 * Both methods post their change to the main thread, where the window must be changed. The
 * activity is read when the change runs. Setting SystemUiVisibility to Visible clears
 * LightStatusBar, so icons turn light. Setting only LightStatusBar turns them dark.
 */
using Android.Graphics;
using Android.Views;
using Plugin.CurrentActivity;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Droid.Scripts.UI
{
    /// <summary>
    /// Colours the current activity's status bar, with dark icons on white and light icons on a
    /// colour.
    /// </summary>
    public class StatusBarStyleManager : IStatusBarStyleManager
    {
        public void SetColoredStatusBar(string hexColor)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var window = CrossCurrentActivity.Current.Activity.Window;
                window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
                // ParseColor accepts strings such as "#RRGGBB" or "#AARRGGBB" and throws on one it
                // cannot read.
                window.SetStatusBarColor(Color.ParseColor(hexColor));
            });
        }

        public void SetWhiteStatusBar()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var window = CrossCurrentActivity.Current.Activity.Window;
                window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                window.SetStatusBarColor(Color.White);
            });
        }
    }
}
