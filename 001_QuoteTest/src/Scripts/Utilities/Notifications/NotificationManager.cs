/*
 * Forwards each call to the platform's INotificationManager. The manager is fetched from
 * DependencyService and cached in a static field, so later calls skip the lookup.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Notifications
{
    /// <summary>
    /// Static access to the platform's INotificationManager, resolved through DependencyService
    /// on first use.
    /// </summary>
    public static class NotificationManager
    {
        private static INotificationManager notificationManager;

        private static INotificationManager Get
        {
            get
            {
                // The lookup is repeated while it yields null, so a platform registration made
                // after the first call is still picked up.
                if (notificationManager == null)
                {
                    notificationManager = DependencyService.Get<INotificationManager>();
                }
                return notificationManager;
            }
        }

        public static void CancelAllNotifications()
        {
            Get.CancelAllNotifications();
        }

        /// <summary>
        /// Returns the platform's answer on every call; the result is not cached here.
        /// </summary>
        public static bool HasEnabledNotifications()
        {
            return Get.HasEnabledNotifications();
        }

        public static void OpenSettings()
        {
            Get.OpenSettings();
        }

        public static void RequestPermissions()
        {
            Get.RequestPermisions();
        }
    }
}
