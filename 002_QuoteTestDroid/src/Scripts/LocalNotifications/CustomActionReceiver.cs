/*
 * Handles the broadcasts sent by action buttons that ShowNow adds: it clears the notification
 * whose id rides in the intent and forwards the tapped action and its returning data to
 * OnActionTapped.
 */
using Android.Content;
using QuoteTest.Scripts.Utilities.LocalNotifications;

namespace QuoteTest.Droid.Scripts.LocalNotifications
{
    [BroadcastReceiver]
    public class CustomActionReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(intent.Action) && intent.Extras != null)
            {
                var returnData = intent.GetStringExtra(NotificationCenter.ExtraReturnDataAndroid);
                // A missing id extra reads as 0. Instance must already exist.
                AndroidNotificationManager.Instance.Cancel(
                    intent.GetIntExtra(NotificationCenter.ExtraNotificationId, 0));
                AndroidNotificationManager.Instance.OnActionTapped(new NotificationActionTappedEventArgs
                {
                    Data = returnData,
                    ActionIdentifier = intent.Action
                });
                
            }
        }
    }
}
