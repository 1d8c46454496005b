/*
 * How a notification repeats: not at all, daily, weekly or at a time interval.
 */
namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    public enum NotificationRepeat
    {
        No,
        Daily,
        Weekly,
        TimeInterval
    }
}
