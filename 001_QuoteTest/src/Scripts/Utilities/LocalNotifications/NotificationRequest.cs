using System;

namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// One local notification. A null or past NotifyTime shows it at once; ReturningData comes back
    /// in the tapped event args. Serialized to JSON when it is scheduled.
    /// </summary>
    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int BadgeNumber { get; set; }
        public DateTime? NotifyTime { get; set; }
        public string ReturningData { get; set; }
        public string ImageAttachment { get; set; }
        public string Sound { get; set; }

        /// <summary>
        /// Action buttons; null shows none.
        /// </summary>
        public ActionOptions Category { get; set; }

        public AndroidOptions Android { get; set; } = new AndroidOptions();
    }

    /// <summary>
    /// Android-only settings; null values leave the platform default.
    /// </summary>
    public class AndroidOptions
    {
        public string ChannelId { get; set; }
        public bool AutoCancel { get; set; } = true;
        public bool Ongoing { get; set; }
        public string Group { get; set; }
        public bool IsGroupSummary { get; set; }
        public NotificationPriority Priority { get; set; }
        public long[] VibrationPattern { get; set; }
        public int? ProgressBarMax { get; set; }
        public int? ProgressBarProgress { get; set; }
        public bool? ProgressBarIndeterminate { get; set; }
        public int? Color { get; set; }
        public int? LedColor { get; set; }
        public string IconName { get; set; }
        public TimeSpan? TimeoutAfter { get; set; }
    }
}
