namespace QuoteTest.Droid.Scripts.LocalNotifications
{
    #region Usings

    using System;
    using Android.Content;
    using Newtonsoft.Json;
    using QuoteTest.Scripts.Utilities.Analytics;
    using QuoteTest.Scripts.Utilities.LocalNotifications;

    #endregion

    /// <summary>
    /// Class used to receive the Local Notification Requests
    /// </summary>
    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Broadcast Receiver")]
    public class AlarmHandler : BroadcastReceiver
    {
        #region Methods

        /// <summary>
        /// Called when a new notification is received
        /// </summary>
        /// <param name="context">The current context</param>
        /// <param name="intent">The intent sent with the information</param>
        public override void OnReceive(Context context, Intent intent)
        {
            // Failures are reported and swallowed, so a bad payload never crashes the broadcast.
            try
            {
                if (intent?.Extras != null)
                {
                    // The request travels as JSON under ExtraReturnNotification, as ShowLater
                    // writes it; the title and message extras are not read here.
                    var notificationRequest =
                        JsonConvert.DeserializeObject<NotificationRequest>(intent.GetStringExtra(NotificationCenter.ExtraReturnNotification));
                    // The alarm can fire when no manager exists yet in this process; constructing
                    // one creates the channel and sets Instance.
                    var notificationManager = AndroidNotificationManager.Instance ?? new AndroidNotificationManager();
                    notificationManager.Show(notificationRequest);
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }
        #endregion
    }
}
