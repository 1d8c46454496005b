/*
 * Handles a tapped notification action. Only the habit-complete action is acted on: the habit is
 * read from the notification's returning data and its id is recorded for auto-completion on the
 * current date. Any other action identifier is ignored.
 */
using System;
using QuoteTest.Scripts.LocalNotificationScheduler.Categories;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.LocalNotifications;

namespace QuoteTest.Scripts.LocalNotificationScheduler
{
    public static class LocalNotificationActionHandler
    {
        public static void HandleAction(NotificationActionTappedEventArgs eventArgs)
        {
            // Matches by comparing the enum member's name with the action identifier, using the
            // default case-sensitive ordinal string comparison.
            if (NotificationActionType.HabitComplete.ToString().Equals(eventArgs.ActionIdentifier))
            {
                HandleHabitCompleteAction(eventArgs);
            }
        }

        private static void HandleHabitCompleteAction(NotificationActionTappedEventArgs eventArgs)
        {
            LocalNotificationSchedulerData localNotificationSchedulerData =
                LocalNotificationSchedulerData.Deserialize(eventArgs.Data);

            // Deserialize returns null on failure, so a broken payload ends here silently, just
            // like a payload with no habit attached.
            if (localNotificationSchedulerData == null)
            {
                return;
            }

            if (localNotificationSchedulerData.HabitWrapper == null)
            {
                return;
            }


            // The date comes from DateTime.Now passed through GetDateZeroTime, so the completion
            // is tied to the day the action was tapped.
            HabitModel.Instance.AddAutoCompleteHabitId(localNotificationSchedulerData.HabitWrapper.Id,
                TimeUtil.GetDateZeroTime(DateTime.Now));
        }
    }
}
