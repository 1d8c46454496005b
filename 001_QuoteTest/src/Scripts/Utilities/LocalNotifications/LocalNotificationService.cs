using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    public class LocalNotificationService
    {
        /// <summary>
        /// The platform implementation; DependencyService keeps one instance, so the events App
        /// subscribes to are the ones the platform raises.
        /// </summary>
        public static INotificationService Current => DependencyService.Get<INotificationService>();
    }
}
