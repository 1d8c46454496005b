/*
 * Holds two flags for how a local notification behaves on iOS while the app is in the foreground;
 * both start as false.
 */
namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    public class iOSOptions
    {
        public bool HideForegroundAlert { get; set; }
        public bool PlayForegroundSound { get; set; }

        public iOSOptions(){ }
    }
}
