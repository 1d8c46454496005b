/*
 * Badge kinds; None is zero, so a default-initialised value is None, and the others take values 1
 * to 10 in declaration order.
 */
namespace QuoteTest.Scripts.Utilities.NotificationBadges
{
    public enum NotificationBadgeType
    {
        None = 0,
        AvialableReflects,
        DailyInspirationNew,
        InboxNotification,
        ClaimableChallenge,
        SkipDailyStreakAvailable,
        HallOfFameUnlocked,
        WisdomCorner,
        VariableRewardAvailable,
        PrincipleSlotAvailable,
        FeedNotification
    }
}
