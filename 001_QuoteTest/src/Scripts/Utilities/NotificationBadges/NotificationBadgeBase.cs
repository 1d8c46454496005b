using System;

namespace QuoteTest.Scripts.Utilities.NotificationBadges
{
    /// <summary>
    /// What a badge shows: nothing (None), or a dot with an optional number.
    /// </summary>
    public class NotificationBadgeData
    {
        public NotificationDataType DataType;
        public int Amount;
    }

    /// <summary>
    /// One badge kind. This base shows nothing; a kind with something to count overrides GetData
    /// and raises OnUpdated when that changes.
    /// </summary>
    public class NotificationBadgeBase
    {
        public event EventHandler OnUpdated;

        public NotificationBadgeType BadgeType { get; }

        public NotificationBadgeBase(NotificationBadgeType badgeType)
        {
            BadgeType = badgeType;
        }

        /// <summary>
        /// Called on every login, after the models are filled.
        /// </summary>
        public virtual void Initialize()
        {
            NotifyUpdated();
        }

        public virtual NotificationBadgeData GetData()
        {
            return new NotificationBadgeData { DataType = NotificationDataType.None };
        }

        /// <summary>
        /// Called when the user sees the badge.
        /// </summary>
        public virtual void OnSeen()
        {
        }

        protected void NotifyUpdated()
        {
            OnUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
