/*
 * Notification data kinds with fixed values: None 0, Alert 1, Info 2.
 */
namespace QuoteTest.Scripts.Utilities.NotificationBadges
{
    public enum NotificationDataType
    {
        None = 0,
        Alert = 1,
        Info = 2
    }
}
