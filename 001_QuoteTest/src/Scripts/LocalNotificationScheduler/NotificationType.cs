/*
 * Numbers the local notification kinds from 1 to 6, and gives Unknown a separate explicit value.
 */
namespace QuoteTest.Scripts.LocalNotificationScheduler
{
    public enum NotificationType
    {
        Quote = 1,
        UserHabit = 2,
        SystemHabitReminder = 3,
        HabitProgressReminder = 4,
        TutorialFtue = 5,
        TutorialCompleteHabit = 6,
        Unknown = 1389,
    }
}
