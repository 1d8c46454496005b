/*
 * Runs the application lifecycle: it logs in at launch, and it logs in again on resume once enough
 * time or a calendar day has passed since the app went to the background. On sleep it reports the
 * session to the server and schedules local notifications; on start and resume it cancels pending
 * ones. Taps on local notifications and incoming app links become deep-link requests, which are
 * queued on LoginModel's DeepLinkHelper and then fetched. The fields startTime,
 * lastTimeWentToBackground and didLogin are shared by Login, OnSleep, OnResume and WillDoRelogin,
 * so the order in which the lifecycle callbacks fire drives the relogin and logout decisions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using QuoteTest.Components.Popups;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Utilities.Notifications;
using QuoteTest.Scripts.Utilities.Share;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.LocalNotificationScheduler;
using QuoteTest.Scripts.Utilities.LocalNotifications;
using QuoteTest.Scripts.Utilities.Themes;
using Device = Xamarin.Forms.Device;

namespace QuoteTest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Set in OnSleep and reset to 0 by a successful Login; WillDoRelogin compares it with the
        /// current time.
        /// </summary>
        private long lastTimeWentToBackground;
        /// <summary>
        /// Start of the current session, set by OnStart, OnResume and Login; SendLogoutToServer
        /// subtracts it from the current time to get the session duration.
        /// </summary>
        private long startTime;

        /// <summary>
        /// Background threshold for the time-based relogin rule, in the same units as
        /// TimeUtil.UtcNow; it is used only when the dynamic settings turn reloginAfterDay off.
        /// </summary>
        private long SleepDuration = 300000;
        
        /// <summary>
        /// Invoked at the end of OnResume, after the relogin check and the notification
        /// cancellation.
        /// </summary>
        public Action OnResumeHandler;

        /// <summary>
        /// Invoked last in OnSleep, after the logout report and notification scheduling.
        /// </summary>
        public Action OnSleepHandler;

        /// <summary>
        /// Static, so it is shared across App instances; Login sets it and SendLogoutToServer
        /// clears it, so each login is reported at most once as a logout.
        /// </summary>
        private static bool didLogin;

        public App()
        {
            // The theme manager is initialized before the saved theme is loaded, and the
            // notification events are subscribed before Login, which is async void and is not
            // awaited here.
            InitializeComponent();
            InitAppCenter();

            Current.RequestedThemeChanged += CurrentOnRequestedThemeChanged;
            
            ThemeManager.Instance.Initialize();
            ThemeManager.Instance.LoadTheme();
            
            //Tratck for iOS the first version installed
            VersionTracking.Track();

            LocalNotificationService.Current.NotificationTapped += OnLocalNotificationTapped;
            LocalNotificationService.Current.ActionTapped += OnNotificationActionTapped;
            
            Login();

            //hook the horizontal list view system init
            Sharpnado.HorizontalListView.Initializer.Initialize(false, false);
        }

        /// <summary>
        /// Any exception from the action handler is reported to analytics rather than propagated
        /// into the notification service's event.
        /// </summary>
        private void OnNotificationActionTapped(NotificationActionTappedEventArgs e)
        {
            try
            {
                LocalNotificationActionHandler.HandleAction(e);
            }
            catch (Exception exception)
            {
                AnalyticsTracker.TrackError(exception, null);
            }
        }

        /// <summary>
        /// Re-applies System mode only when the user chose to follow the OS, so the new OS theme
        /// takes effect; an explicit light or dark choice is left unchanged.
        /// </summary>
        private void CurrentOnRequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            if (ThemeManager.Instance.GetCurrentThemeMode() == ThemeManager.ThemeMode.System)
            {
                ThemeManager.Instance.SetThemeMode(ThemeManager.ThemeMode.System);
            }
        }

        private void InitAppCenter()
        {
            // Skipped in the designer so previews do not start App Center; only the Crashes
            // service is started.
            if (!DesignMode.IsDesignModeEnabled)
            {
                AppCenter.Start("ios=IOS_APP_SECRET_PLACEHOLDER;" +
                                "android=ANDROID_APP_SECRET_PLACEHOLDER;",
                    typeof(Microsoft.AppCenter.Crashes.Crashes));
            }
        }

        /// <summary>
        /// User has opened a local notification
        /// </summary>
        /// <param name="e"></param>
        private async void OnLocalNotificationTapped(NotificationTappedEventArgs e)
        {
            // Every tap is reported as a ClickOnPush event, even when the payload cannot be
            // deserialized, in which case LocalType is Unknown.
            var analyticParams = new Dictionary<string, object>();
            analyticParams.Add("notif_type", "local");
            
            var data = LocalNotificationSchedulerData.Deserialize(e.Data);
            if (data != null)
            {
                analyticParams.Add("LocalType", data.NotificationType.ToString());

                // Only quote notifications with a positive id are queued as deep links; the fetch
                // is not awaited, so the analytics event is sent without waiting for it.
                if (data.NotificationType == NotificationType.Quote && data.quoteId > 0)
                {
                    analyticParams.Add("quote_id", data.quoteId.ToString());
                    LoginModel.Instance.DeepLinkHelper.AddQuote(data.quoteId);
                    _ = LoginModel.Instance.DeepLinkHelper.TryFetchAndClear(WillDoRelogin());
                }

                // Habit notifications report their frequency unit; other types add no extra keys.
                if (data.NotificationType == NotificationType.UserHabit || data.NotificationType == NotificationType.SystemHabitReminder)
                {
                    analyticParams.Add("habitFrequencyUnit", data.habitFrequencyUnit.ToString());    
                }
            }
            else
            {
                analyticParams.Add("LocalType", NotificationType.Unknown.ToString());
            }

            // The raw payload string is attached under returningData when present.
            if (e.Data != null)
            {
                analyticParams.AddOrOverwrite("returningData", e.Data);    
            }
            
            AnalyticsTracker.SendEvent("ClickOnPush", analyticParams);
        }

        /// <summary>
        /// Pending local notifications are cleared on launch, mirroring OnResume, and they are
        /// rescheduled in OnSleep.
        /// </summary>
        protected override void OnStart()
        {
            // Clean all pushes
            LocalNotificationService.Current.CancelAll();
            
            Debug.WriteLine("OnStart");
            startTime = TimeUtil.UtcNow();
            AnalyticsTracker.SendEvent("OnStart");
        }

        /// <summary>
        /// SendLogoutToServer runs before lastTimeWentToBackground is updated and reads startTime
        /// to compute the session length.
        /// </summary>
        protected override void OnSleep()
        {
            Debug.WriteLine("OnSleep");
            AnalyticsTracker.SendEvent("OnSleep");
            
            SendLogoutToServer();
            
            lastTimeWentToBackground = TimeUtil.UtcNow();

            ScheduleLocalNotifications();

            OnSleepHandler?.Invoke();
        }

        private void ScheduleLocalNotifications()
        {
           ReflectNotificationSchedulerService.ScheduleNotifications();
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            try
            {
                // Links with fewer than four path segments are ignored. For a path "/a/quote/42",
                // the segments are "/", "a/", "quote/", "42", which gives shareType "quote" and
                // entityId "42". Only the type segment has its slash removed.
                if (uri.Segments != null && uri.Segments.Length >= 4)
                {
                    string shareType = uri.Segments[2].Replace("/", "");
                    string entityId = uri.Segments[3];

                    switch (shareType)
                    {
                        case "playlist":
                            Device.BeginInvokeOnMainThread(async () => await TryToOpenPlaylistUrl(entityId));
                            break;
                        case "quote":
                            Device.BeginInvokeOnMainThread(async () => await TryToOpenQuoteUrl(entityId));    
                            break;
                        // For "/a/feed/comment/5/6", entityId is "comment/", so feedType is
                        // "comment", and itemId is "5/" plus "6", which gives "5/6". A feed link
                        // with exactly four segments does nothing.
                        case "feed":
                            // quoteshare://details/feed/post/:postId
                            // quoteshare://details/feed/comment/:commentId1/:commentId2
                            if (uri.Segments.Length > 4)
                            {
                                var feedType = entityId.Replace("/", "");
                                var itemId = uri.Segments[4];
                                if (uri.Segments.Length > 5)
                                {
                                    itemId += uri.Segments[5];
                                }

                                Device.BeginInvokeOnMainThread(async () => await TryToOpenFeedUrl(feedType, itemId));
                            }

                            break;
                        // Any other type is handed back to the system launcher.
                        default:
                            // other code will handle
                            Device.BeginInvokeOnMainThread(async() => await Launcher.OpenAsync(uri));
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, null);
            }
        }

        /// <summary>
        /// Shared playlist links are ignored when no user id is stored (-1) or when the parsed id
        /// is not positive. WillDoRelogin is evaluated when the call is made and tells the helper
        /// whether a relogin is coming.
        /// </summary>
        public async Task TryToOpenPlaylistUrl(string sharedPlaylistUrl)
        {
            try
            {
                var userId = await UserModel.Instance.GetStoredUserId();
                if (userId == -1)
                {
                    return;
                }

                var playlistId = ShareService.ParseShareItemId(sharedPlaylistUrl);
                if (playlistId <= 0)
                {
                    return;
                }

                LoginModel.Instance.DeepLinkHelper.AddPlaylist(playlistId);
                await LoginModel.Instance.DeepLinkHelper.TryFetchAndClear(WillDoRelogin());
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to open playlist url");
            }
        }

        /// <summary>
        /// Follows the same rules as the playlist path, but queues a quote.
        /// </summary>
        public async Task TryToOpenQuoteUrl(string sharedQuoteUrl)
        {
            try
            {
                var userId = await UserModel.Instance.GetStoredUserId();
                if (userId == -1)
                {
                    return;
                }

                var quoteId = ShareService.ParseShareItemId(sharedQuoteUrl);
                if (quoteId <= 0)
                {
                    return;
                }

                LoginModel.Instance.DeepLinkHelper.AddQuote(quoteId);
                await LoginModel.Instance.DeepLinkHelper.TryFetchAndClear(WillDoRelogin());
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to open quote url");
            }
        }

        /// <summary>
        /// A post link must parse to a positive id. A comment link passes its combined id string
        /// straight through, and any other feedType does nothing.
        /// </summary>
        public async Task TryToOpenFeedUrl(string feedType, string entityId)
        {
            try
            {
                var userId = await UserModel.Instance.GetStoredUserId();
                if (userId == -1)
                {
                    return;
                }

                if (feedType == "post")
                {
                    var postId = ShareService.ParseShareItemId(entityId);
                    if (postId <= 0)
                    {
                        return;
                    }

                    await TryOpenFeedPost(postId);
                }
                else if (feedType == "comment")
                {
                    await TryToOpenCommentPost(entityId);
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to open url for " + feedType);
            }
        }

        private async Task TryOpenFeedPost(long postId)
        {
            LoginModel.Instance.DeepLinkHelper.AddFeedPost(postId);
            await LoginModel.Instance.DeepLinkHelper.TryFetchAndClear(WillDoRelogin());
        }
        
        private async Task TryToOpenCommentPost(string commentId)
        {
            LoginModel.Instance.DeepLinkHelper.AddFeedComment(commentId);
            await LoginModel.Instance.DeepLinkHelper.TryFetchAndClear(WillDoRelogin());
        }

        /// <summary>
        /// startTime is reset before the relogin check, so a new session begins from the resume.
        /// </summary>
        protected override void OnResume()
        {
            Debug.WriteLine("OnResume");
            startTime = TimeUtil.UtcNow();
            
            AnalyticsTracker.SendEvent("OnResume");

            // Login and the cleanup run only when WillDoRelogin returns true; otherwise the
            // existing session continues.
            if (WillDoRelogin())
            {
                Login();
                
                // Called here to do it once at time and because it's not relay functionality so we can wait to resume app 
                GarbageCollectorsUtil.CleanAllOnMainThread();
            }

            // Both remote and local notifications are cleared while the app is in the foreground;
            // OnSleep schedules the local ones again.
            NotificationManager.CancelAllNotifications();
            LocalNotificationService.Current.CancelAll();

            //check on any navigation
            OnResumeHandler?.Invoke();

            PopupManager.OnResume();
        }

        public bool WillDoRelogin()
        {
            // Zero means the app has not been backgrounded since launch or since the last
            // successful Login, so a cold start never counts as a relogin here; Login is already
            // called from the constructor.
            if (lastTimeWentToBackground == 0)
            {
                return false;
            }

            // When the settings are loaded and reloginAfterDay is false, relogin happens after
            // SleepDuration has passed in the background: if the app went to the background at T,
            // the check is true once the current time reaches T + 300000.
            if (SettingsModel.Instance.DynamicSettings != null &&
                SettingsModel.Instance.DynamicSettings.reloginAfterDay == false)
            {
                return lastTimeWentToBackground + SleepDuration <= TimeUtil.UtcNow();
            }

            // By default, relogin happens when the day the app went to the background differs from
            // today, even if it was backgrounded only a moment before midnight.
            return TimeUtil.GetDateZeroTime(TimeUtil.UnixTimeStampToDateTime(lastTimeWentToBackground)) !=
                   TimeUtil.GetTodayMidnight();
        }

        private void SendLogoutToServer()
        {
            // Nothing is sent unless a login succeeded since the last report, or while no user id
            // is known (-1).
            if (!didLogin)
            {
                return;
            }
            
            if (UserModel.Instance.UserId == -1)
            {
                return;
            }

            var sessionDuration = TimeUtil.UtcNow() - startTime;
            
            AnalyticsTracker.SendEvent("Logout", "duration", sessionDuration.ToString());
            
            var logoutUserRequest = new LogoutRequest();
            logoutUserRequest.hadLoginBefore = didLogin;
            logoutUserRequest.duration = sessionDuration;

            // Cleared before the request, so a failure still prevents sending the same report
            // again on the next sleep.
            didLogin = false;
            try
            {
                var logoutUserResponse =
                    RestService.Instance.SendRequestWithoutRetryToMainServer<LogoutResponse>(
                        LogoutRequest.Url, logoutUserRequest);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed sending of logout to server!");
            }
        }

        /// <summary>
        /// async void: callers do not wait for it, and any failure is only reported to analytics.
        /// After a failure, didLogin, startTime and lastTimeWentToBackground keep their previous
        /// values.
        /// </summary>
        public async void Login()
        {
            try
            {
                // User model
                var user = new UserModel();

                // load user_id from file, in order to use it in login request. 
                // if the file has wrong id, or has never been created, 
                // the id will be initial (-1), and will be saved at second (after login op success).
                var userId = await user.GetStoredUserId();

                var loginUserResponse =
                    await LoginModel.Instance.SendLogin(isWithIgnoreCache: false, userId);

                // Handle last focuses. Note: this block should be before HandleDynamicSettings and Signin (the first navigation), 
                // That's because that we need to know if there are terms or featured focuses
                LoginModel.Instance.DeepLinkHelper.HandleFocus(loginUserResponse.requestedPlaylist,
                    loginUserResponse.requestedCrush);

                // Handle dynamic setting
                SettingsModel.Instance.HandleDynamicSettings(loginUserResponse.dynamicSettings);
                
                // Cleanup runs only when both storage read and storage write permissions are
                // already granted; the permissions are not requested here.
                var readStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                var writeStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (readStatus == PermissionStatus.Granted &&
                    writeStatus == PermissionStatus.Granted)
                {
                    GarbageCollectorsUtil.Clean();
                }

                // Setting lastTimeWentToBackground to 0 makes WillDoRelogin return false until the
                // next OnSleep, and resetting startTime starts the session timer from the login.
                didLogin = true;
                startTime = TimeUtil.UtcNow();
                lastTimeWentToBackground = 0;

                // Sign-in navigation runs last, after the focus and dynamic settings from the same
                // response have been applied.
                SigninModel.Instance.HandleSignIn(loginUserResponse.shouldLogin, loginUserResponse.pages);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed login to server!");
            }
        }
    }
}
