/*
 * Lists the actions a notification can offer; HabitComplete is its only member.
 */
namespace QuoteTest.Scripts.LocalNotificationScheduler.Categories
{
    public enum NotificationActionType
    {
       HabitComplete
    }
}
