using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Utilities.NotificationBadges
{
    /// <summary>
    /// Alert while the inbox has a message newer than the last time the user opened it.
    /// </summary>
    public class InboxNotificationBadge : NotificationBadgeBase
    {
        public InboxNotificationBadge() : base(NotificationBadgeType.InboxNotification) { }

        public override void Initialize()
        {
            InboxModel.Instance.OnUpdatedLastTimeViewed += (sender, args) => NotifyUpdated();
            base.Initialize();
        }

        public override NotificationBadgeData GetData()
        {
            bool hasNew = InboxModel.Instance.LastMessageTimestamp > InboxModel.Instance.LastTimeViewedInbox;
            return new NotificationBadgeData { DataType = hasNew ? NotificationDataType.Alert : NotificationDataType.None };
        }
    }
}
