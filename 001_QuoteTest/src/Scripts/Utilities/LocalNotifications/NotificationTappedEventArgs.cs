namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// Handlers receive only the args, with no sender parameter.
    /// </summary>
    public delegate void NotificationTappedEventHandler(NotificationTappedEventArgs e);
}
