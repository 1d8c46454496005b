/*
 * Implements the Android side of INotificationService. Show either posts a notification at once
 * or, for a future NotifyTime, sets an AlarmManager alarm whose broadcast reaches AlarmHandler,
 * which deserializes the same request and passes it back to Show. ShowNow builds the notification
 * from the request's Android options, adds action buttons whose broadcasts go to a dynamically
 * registered CustomActionReceiver, and adds a content intent that opens MainActivity. Scheduled
 * alarm ids are kept in preferences through AlarmUtils, so Cancel and CancelAll can remove both
 * posted notifications and pending alarms. The receivers reach this code through Instance.
 */
namespace QuoteTest.Droid.Scripts.LocalNotifications
{
    #region Usings

    using System;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Media;
    using Android.Net;
    using Android.OS;
    using AndroidX.Core.App;
    using Newtonsoft.Json;
    using QuoteTest.Scripts.Utilities.Analytics;
    using QuoteTest.Scripts.Utilities.Extensions;
    using QuoteTest.Scripts.Utilities.LocalNotifications;
    using Xamarin.Forms;

    #endregion

    ///<inheritdoc/>
    public class AndroidNotificationManager : INotificationService
    {
        #region Variables, Event and Properties

        ///<inheritdoc/>
        public event NotificationReceivedEventHandler NotificationReceived;

        ///<inheritdoc/>
        public event NotificationTappedEventHandler NotificationTapped;

        ///<inheritdoc/>
        public event NotificationActionTappedEventHandler ActionTapped;

        /// <summary>
        /// Fallback channel, created on Android O and later by CreateNotificationChannel and
        /// written into any request that arrives without a ChannelId.
        /// </summary>
        const string channelId = "default";
        const string channelName = "Default";
        const string channelDescription = "The default channel for notifications.";

        /// <summary>
        /// Extra keys that ShowLater puts on the alarm intent next to the serialized request.
        /// </summary>
        public const string TitleKey = "title";
        public const string MessageKey = "message";

        bool channelInitialized;
        /// <summary>
        /// Per-instance counter, starting at 0, that ShowNow uses as the request code of each
        /// content PendingIntent, so successive notifications do not overwrite one another's tap
        /// intent.
        /// </summary>
        int pendingIntentId;

        /// <summary>
        /// Assigned in CreateNotificationChannel during construction; ShowNow posts through it, so
        /// it must be set before any Show call.
        /// </summary>
        NotificationManager manager;

        /// <summary>
        /// The single action receiver currently registered; ShowNow unregisters it before
        /// registering a new one, so at most one is live.
        /// </summary>
        static CustomActionReceiver actionReceiver;
        /// <summary>
        /// Shared by all instances and only ever grows: every action identifier seen so far stays
        /// in it, so the newest receiver still matches buttons of notifications posted earlier.
        /// </summary>
        static readonly IntentFilter actionFilter = new IntentFilter();

        /// <summary>
        /// Gets the instance of Notification Manager
        /// </summary>
        public static AndroidNotificationManager Instance { get; private set; }

        #endregion
        
        #region Constructor and Methods

        /// <inheritdoc/>
        public AndroidNotificationManager()
        {
            Initialize();
        }

        void Initialize()
        {
            // Every instance gets the manager and channel; only the first is published as
            // Instance.
            CreateNotificationChannel();
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <inheritdoc/>
        public bool Cancel(int notificationId)
        {
            try
            {
                // Removes the posted notification first, then the alarm scheduled under the same
                // id, so a request that is shown or pending is both cleared.
                var notificationManager = NotificationManagerCompat.From(global::Android.App.Application.Context);
                notificationManager?.Cancel(notificationId);
                // Android matches PendingIntents by component and request code, not extras, so
                // this bare intent to AlarmHandler finds the one ShowLater created with
                // NotificationId as its request code.
                var alarmIntent = new Intent(global::Android.App.Application.Context, typeof(AlarmHandler));
                AlarmUtils.CancelAlarm(global::Android.App.Application.Context, alarmIntent, notificationId);
                return true;
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
                return false;
            }
        }

        /// <inheritdoc/>
        public bool CancelAll()
        {
            try
            {
                var notificationManager = NotificationManagerCompat.From(global::Android.App.Application.Context);
                notificationManager?.CancelAll();
                var alarmIntent = new Intent(global::Android.App.Application.Context, typeof(AlarmHandler));
                // Only alarm ids that ShowLater saved through AlarmUtils.SaveAlarmId are known
                // here; each one is cancelled and removed from preferences.
                AlarmUtils.CancelAllAlarms(global::Android.App.Application.Context, alarmIntent);
                return true;
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
                return false;
            }
        }

        /// <inheritdoc/>
        public void OnNotificationReceived(NotificationReceivedEventArgs e)
        {
            NotificationReceived?.Invoke(e);
        }

        /// <inheritdoc/>
        public void OnNotificationTapped(NotificationTappedEventArgs e)
        {
            NotificationTapped?.Invoke(e);
        }

        /// <inheritdoc/>
        public Task<bool> Show(Func<NotificationRequestBuilder, NotificationRequest> builder)
        {
            return Show(builder.Invoke(new NotificationRequestBuilder()));
        }

        /// <inheritdoc/>
        public Task<bool> Show(NotificationRequest notificationRequest)
        {
            try
            {
                // Every path returns an already completed task; the work is synchronous and any
                // exception becomes false rather than a faulted task.
                if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.IceCreamSandwich)
                {
                    return Task.FromResult(false);
                }

                if (notificationRequest == null)
                {
                    return Task.FromResult(false);
                }

                // No NotifyTime, or one earlier than now, means show immediately. Example:
                // NotifyTime ten minutes ahead goes to ShowLater; when the alarm fires,
                // AlarmHandler hands the same request back here, and a NotifyTime earlier than now
                // then routes it to ShowNow.
                var scheduleNotification = true;
                if (!notificationRequest.NotifyTime.HasValue)
                {
                    scheduleNotification = false;
                }
                else
                {
                    if (notificationRequest.NotifyTime.Value < DateTime.Now)
                    {
                        scheduleNotification = false;
                    }
                }

                var result = scheduleNotification
                    ? ShowLater(notificationRequest)
                    : ShowNow(notificationRequest, false);
                return Task.FromResult(result);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
                return Task.FromResult(false);
            }          
        }

        ///<inheritdoc/>
        public void OnActionTapped(NotificationActionTappedEventArgs notificationActionTappedEventArgs)
        {
            // Without a running Xamarin.Forms application there may be no subscriber, so the tap
            // is handed to NotificationCenter to keep until the app can process it.
            if (Xamarin.Forms.Application.Current != null)
            {
                ActionTapped?.Invoke(notificationActionTappedEventArgs);
            }
            else
            {
                QuoteTest.Scripts.Utilities.LocalNotifications.NotificationCenter.StorePendingCustomAction(notificationActionTappedEventArgs);
            }
        }

        /// <summary>
        /// Posts under request.NotificationId, so a second request with the same id replaces the
        /// visible notification. Any exception, such as a missing image resource, propagates to
        /// Show's catch.
        /// </summary>
        protected virtual bool ShowNow(NotificationRequest request, bool cancelBeforeShow)
        {
            if (cancelBeforeShow)
            {
                Cancel(request.NotificationId);
            }

            // Writing the default back into the request matters because the request is serialized
            // into the intents below and read again when a button or the notification is tapped.
            if (string.IsNullOrWhiteSpace(request.Android.ChannelId))
            {
                request.Android.ChannelId = channelId;
            }

            using (var builder = new NotificationCompat.Builder(global::Android.App.Application.Context, request.Android.ChannelId))
            {
                builder.SetContentTitle(request.Title);
                builder.SetContentText(request.Description);

                using (var style = new NotificationCompat.BigTextStyle())
                {
                    var bigTextStyle = style.BigText(request.Description);
                    builder.SetStyle(bigTextStyle);
                }

                builder.SetNumber(request.BadgeNumber);
                builder.SetAutoCancel(request.Android.AutoCancel);
                builder.SetOngoing(request.Android.Ongoing);
                
                if (!string.IsNullOrWhiteSpace(request.Android.Group))
                {
                    builder.SetGroup(request.Android.Group);
                    if (request.Android.IsGroupSummary)
                    {
                        builder.SetGroupSummary(true);
                    }
                }

                // From Android O, priority and sound belong to the channel, so they are set per
                // notification only on older versions.
                if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.O)
                {
                    builder.SetPriority((int)request.Android.Priority);

                    var soundUri = NotificationCenter.GetSoundUri(request.Sound);
                    if (soundUri != null)
                    {
                        builder.SetSound(soundUri);
                    }
                }

                if (request.Android.VibrationPattern != null)
                {
                    builder.SetVibrate(request.Android.VibrationPattern);
                }

                // A progress bar is shown only when max, progress and the indeterminate flag are
                // all given; any one missing skips it.
                if (request.Android.ProgressBarMax != null &&
                    request.Android.ProgressBarProgress != null &&
                    request.Android.ProgressBarIndeterminate != null)
                {
                    builder.SetProgress(request.Android.ProgressBarMax.Value,
                        request.Android.ProgressBarProgress.Value, request.Android.ProgressBarIndeterminate.Value);
                }

                if (request.Android.Color != null)
                {
                    builder.SetColor(request.Android.Color.Value);
                }

                // The attachment names a drawable resource, not a file path; see GetBitmap.
                if (!string.IsNullOrEmpty(request.ImageAttachment))
                {
                    builder.SetLargeIcon(GetBitmap(request.ImageAttachment));
                }

                builder.SetSmallIcon(GetIcon(request.Android.IconName));

                if (request.Android.TimeoutAfter != null)
                {
                    builder.SetTimeoutAfter((long)request.Android.TimeoutAfter.Value.TotalMilliseconds);
                }

                var flags = Build.VERSION.SdkInt >= BuildVersionCodes.S
                    ? PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable
                    : PendingIntentFlags.CancelCurrent;

                // Buttons are added only when the category has an id and at least one action.
                if (request.Category != null && !string.IsNullOrEmpty(request.Category.CategoryId) &&
                    !request.Category.Actions.IsNullOrEmpty())
                {
                    var cloneReceiver = new CustomActionReceiver();
                    foreach (var data in request.Category.Actions)
                    {
                        // No component is set, so the broadcast goes to whatever receiver is
                        // registered for the action identifier, here the CustomActionReceiver
                        // registered below.
                        var intentTranslucent = new Intent();
                        intentTranslucent.SetAction(data.Identifier);
                        intentTranslucent.SetFlags(ActivityFlags.SingleTop);
                        intentTranslucent.PutExtra(NotificationCenter.ExtraReturnDataAndroid,
                            request.ReturningData);
                        intentTranslucent.PutExtra(NotificationCenter.ExtraReturnNotification,
                            JsonConvert.SerializeObject(request));
                        intentTranslucent.PutExtra(NotificationCenter.ExtraNotificationId, request.NotificationId);
                        // Buttons of one notification share its request code and are told apart
                        // by their action.
                        var pendingTranslucent = PendingIntent.GetBroadcast(global::Android.App.Application.Context, request.NotificationId,
                            intentTranslucent, flags);
                        builder.AddAction(2131165429, data.Name, pendingTranslucent);
                        if (!actionFilter.HasAction(data.Identifier))
                        {
                            actionFilter.AddAction(data.Identifier);
                        }
                    }

                    // Unregistering before registering the replacement keeps one live receiver, so
                    // one tap does not produce several OnActionTapped calls.
                    if (actionReceiver != null)
                    {
                        global::Android.App.Application.Context.UnregisterReceiver(actionReceiver);
                    }

                    global::Android.App.Application.Context.RegisterReceiver(cloneReceiver, actionFilter);
                    actionReceiver = cloneReceiver;
                }

                var activityIntent = new Intent(global::Android.App.Application.Context, typeof(MainActivity));
                activityIntent.SetFlags(ActivityFlags.SingleTop);
                activityIntent.PutExtra(NotificationCenter.ExtraReturnDataAndroid, request.ReturningData);
                activityIntent.PutExtra(NotificationCenter.ExtraReturnNotification, JsonConvert.SerializeObject(request));
                // This extra carries the counter value, which is also this PendingIntent's request
                // code, not request.NotificationId.
                activityIntent.PutExtra(NotificationCenter.ExtraNotificationId, pendingIntentId);

                var pendingIntentFlags = Build.VERSION.SdkInt >= BuildVersionCodes.S
                    ? PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable
                    : PendingIntentFlags.UpdateCurrent;
                // Post-increment: the current value is the request code, and the next notification
                // gets the next one. UpdateCurrent replaces extras on an existing match.
                var pendingIntent = PendingIntent.GetActivity(global::Android.App.Application.Context,
                    pendingIntentId++, activityIntent, pendingIntentFlags);
                builder.SetContentIntent(pendingIntent);

                var notification = builder.Build();
                if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.O)
                {
                    if (request.Android.LedColor != null)
                    {
                        notification.LedARGB = request.Android.LedColor.Value;
                    }
                }

                // With no named sound on pre-O devices, the system default sound, vibration and
                // lights are applied.
                if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.O &&
                    string.IsNullOrWhiteSpace(request.Sound))
                {
                    notification.Defaults = NotificationDefaults.All;
                }

                manager.Notify(request.NotificationId, notification);
                return true;
            }
        }

        /// <summary>
        /// Schedules the request instead of showing it: the whole request is serialized into a
        /// broadcast for AlarmHandler, and that intent is shown later through Show.
        /// </summary>
        protected virtual bool ShowLater(NotificationRequest notificationRequest)
        {
            var alarmIntent = new Intent(global::Android.App.Application.Context, typeof(AlarmHandler));
            alarmIntent.PutExtra(TitleKey, notificationRequest.Title);
            alarmIntent.PutExtra(MessageKey, notificationRequest.Description);
            alarmIntent.PutExtra(NotificationCenter.ExtraReturnNotification,
                JsonConvert.SerializeObject(notificationRequest));

            // NotificationId is the request code, so with CancelCurrent, scheduling the same id
            // again replaces the earlier alarm instead of adding a second one.
            var currentPendingIntentId = notificationRequest.NotificationId;
            var flags = Build.VERSION.SdkInt >= BuildVersionCodes.S
                ? PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable
                : PendingIntentFlags.CancelCurrent;
            var pendingIntent = PendingIntent.GetBroadcast(
                global::Android.App.Application.Context, currentPendingIntentId,
                alarmIntent, flags);

            // RtcWakeup takes wall-clock milliseconds since the Unix epoch and wakes the device
            // when the time arrives.
            var triggerTime = GetNotifyTime(notificationRequest.NotifyTime ?? DateTime.Now);

            (global::Android.App.Application.Context.GetSystemService(Context.AlarmService) as AlarmManager)?.Set(
                AlarmType.RtcWakeup,
                triggerTime, pendingIntent);

            // Recording the id in preferences is what lets CancelAll find this alarm later.
            AlarmUtils.SaveAlarmId(global::Android.App.Application.Context, currentPendingIntentId);

            pendingIntentId++;
            return true;
        }

        /// <summary>
        /// Runs from the constructor on every instance; on Android O and later notifications need a
        /// channel, and creating one with an existing id does not duplicate it.
        /// </summary>
        void CreateNotificationChannel()
        {
            manager = (NotificationManager)global::Android.App.Application.Context
                .GetSystemService(global::Android.App.Application.NotificationService);

            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.O)
            {
                var javaChannelName = new Java.Lang.String(channelName);
                var channel = new NotificationChannel(channelId, javaChannelName, NotificationImportance.Default)
                {
                    Description = channelDescription,
                };
                manager?.CreateNotificationChannel(channel);
            }

            channelInitialized = true;
        }

        /// <summary>
        /// ConvertTimeToUtc treats a Local or Unspecified value as local time. The year-1-to-epoch
        /// span in seconds is subtracted, and ticks are divided by 10,000 per millisecond. Example:
        /// a time one second after the epoch in UTC yields 1000.
        /// </summary>
        long GetNotifyTime(DateTime notifyTime)
        {
            var utcTime = TimeZoneInfo.ConvertTimeToUtc(notifyTime);
            var epochDiff = (new DateTime(1970, 1, 1) - DateTime.MinValue).TotalSeconds;
            var utcAlarmTimeInMillis = utcTime.AddSeconds(-epochDiff).Ticks / TimeSpan.TicksPerMillisecond;
            return utcAlarmTimeInMillis;
        }

        /// <summary>
        /// The path's .jpg and .png endings are stripped and the rest is looked up as a
        /// Resource.Drawable field by reflection; "quote.png" looks up "quote". An unknown name
        /// leaves resField null and throws.
        /// </summary>
        static Bitmap GetBitmap(string photoPath)
        {
            var name = photoPath;
            name = name.Replace(".jpg", "").Replace(".png", "");
            var resField = typeof(Resource.Drawable).GetField(name);
            var value = resField.GetValue(null);
            var resID = (int)value;
            var bitmap = BitmapFactory.DecodeResource(global::Android.App.Application.Context.Resources, resID);
            return bitmap;
        }

        /// <summary>
        /// Resolution order: a drawable named iconName, then the application icon, then a drawable
        /// called "icon"; returns 0 if none is found.
        /// </summary>
        static int GetIcon(string iconName)
        {
            var resourceId = 0;
            if (!string.IsNullOrWhiteSpace(iconName))
            {
                resourceId = global::Android.App.Application.Context.Resources?.GetIdentifier(
                    iconName, "drawable", global::Android.App.Application.Context.PackageName) ?? 0;
            }

            if (resourceId != 0)
            {
                return resourceId;
            }

            resourceId = global::Android.App.Application.Context.ApplicationInfo?.Icon ?? 0;
            if (resourceId == 0)
            {
                resourceId = global::Android.App.Application.Context.Resources?.GetIdentifier(
                    "icon", "drawable", global::Android.App.Application.Context.PackageName) ?? 0;
            }

            return resourceId;
        }
        #endregion
    }
}
