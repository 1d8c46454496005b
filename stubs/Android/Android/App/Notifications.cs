// Stand-in of the Android host: NotificationManager, Notification and NotificationChannel. Shown notifications are recorded.
using System.Collections.Generic;

namespace Android.App
{
    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>Notifications shown and not cancelled, by id (a new one with the same id replaces the old).</summary>
        public static Dictionary<int, Notification> Shown { get; } = new Dictionary<int, Notification>();

        public static Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();

        public void Notify(int id, Notification notification) => Shown[id] = notification;

        public void Cancel(int id) => Shown.Remove(id);

        public void CancelAll() => Shown.Clear();

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string BigText { get; set; }
        public int Number { get; set; }
        public bool AutoCancel { get; set; }
        public bool Ongoing { get; set; }
        public string Group { get; set; }
        public bool GroupSummary { get; set; }
        public int SmallIcon { get; set; }
        public Graphics.Bitmap LargeIcon { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public List<Action> Actions { get; } = new List<Action>();
        public int LedARGB { get; set; }
        public NotificationDefaults Defaults { get; set; }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }
        }
    }

    [System.Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
        All = -1,
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance)
        {
            Id = id;
            Name = name?.ToString();
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }
}
