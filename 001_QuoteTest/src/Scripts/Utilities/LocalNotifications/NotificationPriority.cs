/*
 * Priority levels ordered from Min (-2) through Default (0) to Max (2).
 */
namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    public enum NotificationPriority
    {
        Min = -2,
        Low = -1,
        Default = 0,
        High = 1,
        Max = 2
    }
}
