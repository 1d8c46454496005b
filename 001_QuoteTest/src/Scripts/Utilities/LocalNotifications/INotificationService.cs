using System.Threading.Tasks;

namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// The platform's local notification service, registered with DependencyService.
    /// </summary>
    public interface INotificationService
    {
        event NotificationTappedEventHandler NotificationTapped;

        event NotificationActionTappedEventHandler ActionTapped;

        /// <summary>
        /// Removes shown notifications and cancels scheduled ones.
        /// </summary>
        bool CancelAll();

        /// <summary>
        /// Shows the request now, or schedules it when NotifyTime is in the future.
        /// </summary>
        Task<bool> Show(NotificationRequest notificationRequest);

        void OnNotificationTapped(NotificationTappedEventArgs e);

        void OnActionTapped(NotificationActionTappedEventArgs e);
    }
}
