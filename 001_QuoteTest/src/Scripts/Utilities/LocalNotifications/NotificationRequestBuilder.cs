namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// Handed to the builder overload of INotificationService.Show.
    /// </summary>
    public class NotificationRequestBuilder
    {
    }
}
