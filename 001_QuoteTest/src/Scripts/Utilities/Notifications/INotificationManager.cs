/*
 * Declares notification control: cancelling all notifications, checking whether they are enabled,
 * opening settings and requesting permissions.
 */
using QuoteTest.Scripts.Utilities.LocalNotifications;

namespace QuoteTest.Scripts.Utilities.Notifications
{
    public interface INotificationManager
    {
        void CancelAllNotifications();

        bool HasEnabledNotifications();

        void OpenSettings();

        void RequestPermisions();
    }
}
