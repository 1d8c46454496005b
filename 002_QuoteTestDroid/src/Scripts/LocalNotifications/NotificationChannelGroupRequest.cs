namespace QuoteTest.Droid.Scripts.LocalNotifications
{
    /// <summary>
    /// A request for notification channel group.
    /// </summary>
    public class NotificationChannelGroupRequest
    {
        /// <summary>
        /// The customer Group
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// The customer group name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="group"></param>
        /// <param name="name"></param>
        public NotificationChannelGroupRequest(string group, string name)
        {
            // Both values are stored as given; null is accepted for either.
            Group = group;
            Name = name;
        }
    }
}
