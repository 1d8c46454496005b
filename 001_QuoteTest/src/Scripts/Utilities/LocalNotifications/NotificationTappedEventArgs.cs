using System;

namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// Raised when the user opens a notification; Data is the request's ReturningData.
    /// </summary>
    public class NotificationTappedEventArgs : EventArgs
    {
        public string Data { get; set; }
    }

    /// <summary>
    /// Handlers receive only the args, with no sender parameter.
    /// </summary>
    public delegate void NotificationTappedEventHandler(NotificationTappedEventArgs e);
}
