/*
 * Creates badge objects on first request, one per type, and keeps them in a static dictionary.
 * Every view that asks for a type therefore gets the same object and the same OnUpdated event.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Utilities.NotificationBadges
{
    /// <summary>
    /// One badge object per type, shared by every view that shows that type.
    /// </summary>
    public static class NotificationBadges
    {
        private static readonly Dictionary<NotificationBadgeType, NotificationBadgeBase> badges =
            new Dictionary<NotificationBadgeType, NotificationBadgeBase>();

        public static NotificationBadgeBase GetBadge(NotificationBadgeType badgeType)
        {
            if (!badges.ContainsKey(badgeType))
            {
                // InboxNotification gets the inbox-aware subclass. Any other type gets the base
                // class, whose GetData shows nothing.
                badges.Add(badgeType, badgeType == NotificationBadgeType.InboxNotification
                    ? new InboxNotificationBadge()
                    : new NotificationBadgeBase(badgeType));
            }

            return badges[badgeType];
        }

        public static void InitializeOnLogin()
        {
            // Creating the inbox badge first means it is initialized, and so subscribed to the
            // inbox model, even when no view has asked for it yet.
            GetBadge(NotificationBadgeType.InboxNotification);
            foreach (var badge in badges.Values)
            {
                badge.Initialize();
            }
        }
    }
}
