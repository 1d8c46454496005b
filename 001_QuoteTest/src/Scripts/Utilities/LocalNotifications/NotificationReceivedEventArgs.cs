using System;

namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// Raised when a notification is shown while the app runs.
    /// </summary>
    public class NotificationReceivedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Handlers receive only the args, with no sender parameter.
    /// </summary>
    public delegate void NotificationReceivedEventHandler(NotificationReceivedEventArgs e);
}
