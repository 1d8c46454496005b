using System.Collections.Generic;

namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// Holds action taps that arrive before the Forms app runs, until the app can handle them.
    /// </summary>
    public static class NotificationCenter
    {
        private static readonly List<NotificationActionTappedEventArgs> pendingActions =
            new List<NotificationActionTappedEventArgs>();

        public static void StorePendingCustomAction(NotificationActionTappedEventArgs e)
        {
            pendingActions.Add(e);
        }

        /// <summary>
        /// Raises every stored action tap on the service, oldest first, and clears the list.
        /// </summary>
        public static void ProcessAllPendingActions()
        {
            List<NotificationActionTappedEventArgs> actions = new List<NotificationActionTappedEventArgs>(pendingActions);
            pendingActions.Clear();
            for (int i = 0; i < actions.Count; i++)
            {
                LocalNotificationService.Current.OnActionTapped(actions[i]);
            }
        }
    }
}
