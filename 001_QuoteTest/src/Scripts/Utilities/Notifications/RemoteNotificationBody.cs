namespace QuoteTest.Scripts.Utilities.Notifications
{
    /// <summary>
    /// Body of a remote push as it arrives: the alert with its title and text.
    /// </summary>
    public class RemoteNotificationBody
    {
        public Alert alert;

        public class Alert
        {
            public string title;
            public string body;
        }
    }
}
