namespace QuoteTest.Droid.Scripts.LocalNotifications
{
    #region Usings

    using System.IO;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using QuoteTest.Scripts.Utilities.LocalNotifications;

    #endregion

    /// <summary>
    /// The Android side of the local notifications: the intent extras, the channel, and the taps
    /// that come back to MainActivity as intents.
    /// </summary>
    public static class NotificationCenter
    {
        public const string ExtraReturnDataAndroid = "QuoteTest.LocalNotification.RETURN_DATA";
        public const string ExtraReturnNotification = "QuoteTest.LocalNotification.RETURN_NOTIFICATION";
        public const string ExtraNotificationId = "QuoteTest.LocalNotification.NOTIFICATION_ID";

        /// <summary>
        /// Null creates the default channel, the one AndroidNotificationManager gives requests that
        /// name none. Channels exist only from Android O on.
        /// </summary>
        public static void CreateNotificationChannel(NotificationChannel channel)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(channel ?? new NotificationChannel("default", new Java.Lang.String("Default"),
                NotificationImportance.Default)
            {
                Description = "The default channel for notifications."
            });
        }

        /// <summary>
        /// Only intents from a shown notification carry the request; any other intent is ignored.
        /// </summary>
        public static void NotifyNotificationTapped(Intent intent)
        {
            if (intent == null || !intent.HasExtra(ExtraReturnNotification))
            {
                return;
            }

            LocalNotificationService.Current.OnNotificationTapped(new NotificationTappedEventArgs
            {
                Data = intent.GetStringExtra(ExtraReturnDataAndroid)
            });
        }

        /// <summary>
        /// A sound is a raw resource of the app, named without its extension; null when none is
        /// given.
        /// </summary>
        public static Android.Net.Uri GetSoundUri(string soundFileName)
        {
            if (string.IsNullOrWhiteSpace(soundFileName))
            {
                return null;
            }

            return Android.Net.Uri.Parse("android.resource://" + Application.Context.PackageName + "/raw/" +
                Path.GetFileNameWithoutExtension(soundFileName));
        }
    }
}
