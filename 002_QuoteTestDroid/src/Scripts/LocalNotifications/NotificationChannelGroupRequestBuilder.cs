namespace QuoteTest.Droid.Scripts.LocalNotifications
{
    /// <summary>
    /// Assits in building a <see cref="NotificationChannelGroupRequest"/> object
    /// </summary>
    public class NotificationChannelGroupRequestBuilder
    {
        #region Variables

        string Group;
        string Name;

        #endregion

        /// <summary>
        /// Internal, so only code in this assembly can create a builder.
        /// </summary>
        internal NotificationChannelGroupRequestBuilder()
        {

        }

        /// <summary>
        /// Build A notification
        /// </summary>
        /// <returns></returns>
        public NotificationChannelGroupRequest Build()
        {
            // Values never set pass through as null.
            return new NotificationChannelGroupRequest(Group, Name);
        }

        /// <summary>
        /// Set the notification group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public NotificationChannelGroupRequestBuilder WithGroup(string group)
        {
            // Returns the same builder so calls chain, e.g.
            // WithGroup(group).WithName(name).Build().
            Group = group;
            return this;
        }

        /// <summary>
        /// Set the notification group name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public NotificationChannelGroupRequestBuilder WithName(string name)
        {
            Name = name;
            return this;
        }
    }
}
