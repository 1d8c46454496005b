/*
 * Turns Firebase push messages that carry a notification payload into a system notification
 * opening MainActivity, and forwards each refreshed registration token to RemoteNotificationModel.
 */
namespace QuoteTest.Droid.Scripts.RemoteNotifications
{
    #region Usings

    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Media;
    using AndroidX.Core.App;
    using Firebase.Messaging;
    using QuoteTest.Scripts.Communication;

    #endregion

    /// <summary>
    /// Not exported; the Firebase library inside the app delivers message and token events to this
    /// service through the two intent filters below.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    internal class MyFireMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            
            SendNotification(message);
        }

        public void SendNotification(RemoteMessage message)
        {
            // Data-only messages carry no notification payload and are ignored here.
            if (message.GetNotification() == null)
                return;
            // The channel comes from the message payload, not from the local default channel.
            var builder = new NotificationCompat.Builder(ApplicationContext, message.GetNotification().ChannelId);
            builder.SetSmallIcon(2131165467);
            
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // Request code 0 with Immutable; tapping reopens MainActivity, and ClearTop removes
            // activities above an existing instance.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable);
            builder.SetContentIntent(pendingIntent);
           
            builder.SetLargeIcon(BitmapFactory.DecodeResource(Resources, 2131165467));
            
            builder.SetContentTitle(message.GetNotification().Title);
            builder.SetContentText(message.GetNotification().Body);
            builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));
            builder.SetAutoCancel(true);
            
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            // Every push uses id 1, so a new message replaces the one already shown.
            notificationManager.Notify(1, builder.Build());
        }

        public override void OnNewToken(string newToken)
        {
            // Called when Firebase issues a new token; the model receives it unchanged.
            RemoteNotificationModel.Instance.UpdateToken(newToken);
        }
    }
}
