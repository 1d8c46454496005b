namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// Handlers get only the event args, with no sender parameter.
    /// </summary>
    public delegate void NotificationActionTappedEventHandler(NotificationActionTappedEventArgs e);
}
