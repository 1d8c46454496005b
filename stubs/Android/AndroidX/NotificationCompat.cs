// Stand-in of the Android host: NotificationCompat (builder) and NotificationManagerCompat (AndroidX and the older support library).
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityDefault = 0;

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetStyle(Style style) { notification.BigText = (style as BigTextStyle)?.Text; return this; }
            public Builder SetNumber(int number) { notification.Number = number; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetOngoing(bool ongoing) { notification.Ongoing = ongoing; return this; }
            public Builder SetGroup(string group) { notification.Group = group; return this; }
            public Builder SetGroupSummary(bool summary) { notification.GroupSummary = summary; return this; }
            public Builder SetPriority(int priority) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetProgress(int max, int progress, bool indeterminate) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) { notification.LargeIcon = icon; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetTimeoutAfter(long durationMs) => this;
            public Builder AddAction(int icon, string title, PendingIntent intent) { notification.Actions.Add(new Notification.Action(icon, title, intent)); return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Notification Build() => notification;
        }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }

            public BigTextStyle BigText(string text)
            {
                Text = text;
                return this;
            }
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager manager;

        NotificationManagerCompat(NotificationManager manager)
        {
            this.manager = manager;
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));

        public void Cancel(int id) => manager.Cancel(id);

        public void CancelAll() => manager.CancelAll();

        public bool AreNotificationsEnabled() => true;
    }
}

namespace Android.Support.V4.App
{
    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public bool AreNotificationsEnabled() => true;
    }
}
