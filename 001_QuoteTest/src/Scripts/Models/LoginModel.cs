/*
 * Singleton that registers or logs the user in against the main server and hands the answer to the
 * other models. Register builds a RegistrationInfo from onboarding data, topics, local time and
 * locale, then goes through Login with it. Login keeps resending until some response arrives. A
 * response carrying a user runs OnLogin, which stores the timestamps and calls each model's
 * initializer in a fixed order. Before login, likes are kept locally in LikedRegistrationQuotes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using QuoteTest.Components.Ftue;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Topics;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Models.LiveEvents;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.WisdomsCorner;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Utilities.Facebook;
using QuoteTest.Scripts.Utilities.Notifications;
using Xamarin.Essentials;
using Xamarin.Forms;
using LiveEventModel = QuoteTest.Scripts.Models.LiveEvents.LiveEventModel;

namespace QuoteTest.Scripts.Models
{
    public class LoginModel
    {
        public long LastLoginTimestamp { get; private set; }
        public long RegistrationTimestamp { get; private set; }
        public DateTime RegistrationDateMidnight { get; private set; }
        public DeepLinkHelper DeepLinkHelper { get; private set; } = new DeepLinkHelper();
        
        public List<Quote> LikedRegistrationQuotes;
        public bool IsLoggedIn;
        public long? QuoteId;
        public long? PlaylistId;

        /// <summary>
        /// Single shared instance. The constructor is private, so all callers and the other models
        /// read this one.
        /// </summary>
        public static LoginModel Instance = new LoginModel();

        private LoginModel()
        {
        }

        /// <summary>
        /// Compares the server's timestamps from the last login. Before any login both are 0, so
        /// this also reads true then.
        /// </summary>
        public bool IsFirstSession
        {
            get { return RegistrationTimestamp == LastLoginTimestamp; }
        }

        /// <summary>
        /// chosenTopics takes the id of each topic in LoginSettings.RegistrationTopics.
        /// SettingsModel.Initialize must have built AppSettings before registration, or this chain
        /// throws.
        /// </summary>
        public async Task Register(FtueData ftueData)
        {
            RegistrationInfo registrationInfo = new RegistrationInfo()
            {
                chosenTopics = SettingsModel.Instance.AppSettings.LoginSettings.RegistrationTopics.ConvertAll(t => t.id),
                addedPrinciple = ftueData.Principle,
                habit = ftueData.HabitMsg,
            };

            // PRINCIPLES
            if (!ftueData.PrinciplePackMsgs.IsNullOrEmpty())
            {
                // Each pack carries its principle and its habits converted with ToMsg. With no
                // packs, the field is left unset.
                registrationInfo.principlePacks = ftueData.PrinciplePackMsgs.ConvertAll(p => new PrinciplePack
                {
                    principle = p.principleMsg,
                    habits = p.habits.ConvertAll(h => h.ToMsg())
                });
            }
            
            
            // Keeps the last decimal digit of the tracking id regardless of sign, e.g. -1234 gives
            // 4.
            int lastDigit = (int) (Math.Abs(ServerEventTracker.trackingUserId) % 10);
            registrationInfo.ftueTrackingUserIdMod10 = lastDigit;
            registrationInfo.firstPrincipleMood = true;
            registrationInfo.skippedTutorial = ftueData.SkippedTutorial;

            // START TIME
            var now = DateTime.Now;
            // Hour and minute of the device's local clock at registration, sent as two separate
            // fields.
            registrationInfo.registrationHour = now.Hour;
            registrationInfo.registrationMinute = now.Minute;

            // Locale Settings
            try
            {
                // Locale lookup failures are only tracked, so registration proceeds without the
                // language fields.
                var locale = CultureInfo.CurrentUICulture;
                registrationInfo.ISOLanguageName = locale.TwoLetterISOLanguageName;
                registrationInfo.cultureName = locale.Name;
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, null);
            }
            // A non-null registrationInfo is what makes Login treat this as a registration, with
            // one retry between failure alerts instead of three.
            await Login(ftueData.Username, -1, registrationInfo);
            
            // In this class IsLoggedIn is set only by OnLogin, so the event is sent once the
            // server has returned a user.
            if (IsLoggedIn)
            {
                var properties = new Dictionary<string, object>();
                properties.Add("platform_id", Device.RuntimePlatform);
                AnalyticsTracker.SendEvent("Registration", properties);
            }
        }
        
        /// <summary>
        /// Returns the server's loginStatus. The app models change only when the response carries a
        /// user. Otherwise the status is handed back, after logging out if the server asks for
        /// registration.
        /// </summary>
        public async Task<int> Login(string username, long userId, RegistrationInfo registrationInfo = null)
        {
            // baseUtcOffset uses the offset in effect now, including daylight saving, and keeps
            // whole hours only: a +05:30 zone sends 5.
            var request = new LoginRequest()
            {
                username = username,
                userId = userId,
                deviceToken = RemoteNotificationModel.Instance.deviceToken,
                baseUtcOffset = TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now).Hours,
                registrationInfo = registrationInfo,
                loginDeviceInfo = buildLoginDeviceInfo(),
                enabledNotifications = NotificationManager.HasEnabledNotifications(),
                enabledMoods = true,
                enabledJourney = true,
                enabledReflectHabit = true,
                manuallyCreateMood = true,
            };
            
            LoginResponse loginResponse =
                await RestService.Instance.SendRequestWithoutRetryToMainServer<LoginResponse>(LoginRequest.Url, request);
            
            bool isRegistration = registrationInfo != null;
            int retryCountInitial = isRegistration ? 1 : 3;
            int retryCount = retryCountInitial;
            
            // Loops until some response arrives, with no upper bound. For a login (3), the first
            // alert comes after four failed sends and then after every three more. For a
            // registration (1), it comes after two failed sends and then after each one.
            while (loginResponse == null)
            {
                loginResponse =
                    await RestService.Instance.SendRequestWithoutRetryToMainServer<LoginResponse>(LoginRequest.Url, request);
                retryCount--;

                if (loginResponse == null)
                {
                    if (retryCount == 0)
                    {
                        await UserDialogs.Instance.AlertAsync("Failed to login to server. Please try again.");
                        
                        AnalyticsTracker.SendEvent("Failed to login", "isRegistration", isRegistration ? "true" : "false");

                        // Resetting the counter starts a new round of retries once the user has
                        // dismissed the awaited alert.
                        retryCount = retryCountInitial;
                    }

                }
            }
            
            if (loginResponse.user == null)
            {
                // Only NeedToRegister clears the current user through UserModel.Logout. Every
                // other status without a user leaves state untouched.
                if (loginResponse.loginStatus == LoginResponse.NeedToRegister)
                {
                    UserModel.Instance.Logout();
                    return loginResponse.loginStatus;
                }
                else
                {
                    return loginResponse.loginStatus;
                }
            }
            
            OnLogin(loginResponse);

            return loginResponse.loginStatus;
        }

        /// <summary>
        /// Any exception from the device queries is tracked and yields null, so the login request
        /// is still sent, just without device info.
        /// </summary>
        private LoginDeviceInfo buildLoginDeviceInfo()
        {
            var now = DateTime.Now;
            
            try
            {
                return new LoginDeviceInfo()
                {
                    platform = GetPlatform().ToString(),
                    version = GetVersionString(),
                    deviceType = DeviceInfo.DeviceType.ToString(),
                    idiom = DeviceInfo.DeviceType.ToString(),
                    manufacturer = DeviceInfo.Manufacturer,
                    model = DeviceInfo.Model,
                    buildNumber = VersionTracking.CurrentBuild,
                    buildVersion = VersionTracking.CurrentVersion,
                    loginHour = now.Hour,
                    loginMinute = now.Minute
                };
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed building login device info!");
            }

            return null;
        }
        
        private static DevicePlatform GetPlatform()
        {
            return DeviceInfo.Platform;
        }
        
        private static string GetVersionString()
        {
            return DeviceInfo.VersionString;
        }

        /// <summary>
        /// First step of App.Login. The login itself is sent by LoginPage once the dynamic
        /// settings have named the main server, so the answer here only asks for the login page,
        /// with the dynamic settings known so far (none on a cold start).
        /// </summary>
        public Task<LoginResponse> SendLogin(bool isWithIgnoreCache, long userId)
        {
            // Completes at once without a network call. Neither argument is read, and shouldLogin
            // is always true.
            return Task.FromResult(new LoginResponse
            {
                dynamicSettings = SettingsModel.Instance.DynamicSettings,
                shouldLogin = true,
            });
        }

        /// <summary>
        /// A single attempt, with no retry loop and no user-facing alert. On a null response, or
        /// one without a user, it returns with IsLoggedIn and all model state unchanged.
        /// </summary>
        public async Task LoginWithEmail(string email, string password)
        {
            // Unlike Login, baseUtcOffset here is the zone's standard offset without daylight
            // saving: a UTC+1 zone in summer sends 1 here but 2 from Login.
            var request = new LoginRequest()
            {
                deviceToken = RemoteNotificationModel.Instance.deviceToken,
                baseUtcOffset = TimeZoneInfo.Local.BaseUtcOffset.Hours,
                email = email,
                password = password,
            };

            var loginResponse =
                await RestService.Instance.SendRequestToMainServer<LoginResponse>(LoginRequest.Url, request);
            
            if (loginResponse == null || loginResponse.user == null)
            {
                return;
            }

            OnLogin(loginResponse);
        }

        /// <summary>
        /// Marks the session logged in and records the server timestamps that IsFirstSession
        /// compares, then initializes the other models.
        /// </summary>
        private void OnLogin(LoginResponse loginResponse)
        {
            IsLoggedIn = true;
            LastLoginTimestamp = loginResponse.lastLoginTimestamp;
            RegistrationTimestamp = loginResponse.registrationTimestamp;
            // The registration Unix timestamp is converted to a DateTime and then reduced to the
            // start of that day with TimeUtil.
            RegistrationDateMidnight = TimeUtil.GetDateZeroTime(TimeUtil.UnixTimeStampToDateTime(RegistrationTimestamp));
            InitializeWithResponse(loginResponse);
        }

        /// <summary>
        /// Order matters where later calls read earlier results: UserModel is initialized before
        /// AnalyticsTracker and FacebookManager read UserModel.Instance.UserId.
        /// RemindersModel.Initialize reads SettingsModel.DynamicSettings and AppMechanics.
        /// QuotesModel's initializer clears OnLikedHappend, so handlers must be attached after this
        /// runs.
        /// </summary>
        private void InitializeWithResponse(LoginResponse loginResponse)
        {
            Ticker.Invalidate();
            UserModel.Instance.Initialize(loginResponse);
            PlaylistsModel.Instance.Initialize(loginResponse);
            LibraryModel.Instance.Initialize(loginResponse);
            RemindersModel.Instance.Initialize(loginResponse);
            AnalyticsTracker.SetUserId(UserModel.Instance.UserId);
            UserActionTracker.TrackLogin();
            PaymentModel.Instance.OnLogin();
            LiveEventModel.Instance.Initialize(loginResponse);
            PrinciplesModel.Instance.Initialize(loginResponse);
            TutorialModel.Instance.Initialize(loginResponse);
            WisdomCornerModel.Instance.InitializeFromLoginResponse(loginResponse);
            HallOfFameModel.Instance.InitializeWithLoginResponse(loginResponse);
            VariableRewardModel.Instance.InitializeWithLoginResponse(loginResponse);
            UserInterestModel.Instance.InitializeWithLoginResponse(loginResponse);
            FeedModel.Instance.InitializeWithLoginResponse(loginResponse);
            InboxModel.Instance.InitializeWithLoginResponse(loginResponse);
            QuotesModel.Instance.InitializeWithLoginResponse(loginResponse);
            HabitModel.Instance.InitializeWithLoginResponse(loginResponse);
            MoodsModel.Instance.InitializeWithLoginResponse(loginResponse);
            JourneyModel.Instance.InitializeWithLoginResponse(loginResponse);
            DisciplineModel.Instance.InitializeWithLoginResponse(loginResponse);
            StatsModel.Instance.InitializeWithLoginResponse(loginResponse);
            HabitVisualSettings.Instance.InitializeWithLoginResponse(loginResponse);
            QuoteTest.Scripts.Utilities.NotificationBadges.NotificationBadges.InitializeOnLogin();

            FacebookManager.SetUserId(UserModel.Instance.UserId);
        }

        /// <summary>
        /// Creates the list on first use. The same quote can be added more than once, as no
        /// duplicate check is made.
        /// </summary>
        public void LikeRegistrationQuote(Quote quote)
        {
            if (LikedRegistrationQuotes == null)
            {
                LikedRegistrationQuotes = new List<Quote>();
            }
            
            LikedRegistrationQuotes.Add(quote);
        }
        
        public void UnlikeRegistrationQuote(Quote quote)
        {
            // Removes the first equal entry only. The list is null until LikeRegistrationQuote has
            // run, so calling this first throws.
            LikedRegistrationQuotes.Remove(quote);
        }
    }
}
