using System;

namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// Raised when the user taps an action button; ActionIdentifier is the ActionData.Identifier.
    /// </summary>
    public class NotificationActionTappedEventArgs : EventArgs
    {
        public string Data { get; set; }
        public string ActionIdentifier { get; set; }
    }

    /// <summary>
    /// Handlers get only the event args, with no sender parameter.
    /// </summary>
    public delegate void NotificationActionTappedEventHandler(NotificationActionTappedEventArgs e);
}
