/*
 * Server-driven app settings and their nested groups, filled from JSON. The field initializers
 * supply the values used when the server leaves a field out. FeedPostCommentMsg builds comment
 * links by appending hashed ids to FeedCommentShareUrl.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Topics;
using QuoteTest.Scripts.Payments;

namespace QuoteTest.Scripts.Messages.DynamicSettings
{
    public class DynamicSettings
    {
        public bool EnabledServerEventsForwarding = true;
        public string shareLink = "https://sampleapp.example";
        public int appMechanicsVersion;
        public string termsOfServiceUrl;
        public string privacyPoliceUrl;
        public int minimumBuildNumber;
        public string appUpdateUrl;
        public string mainServerAddress;
        public bool ShowLocksOnPlaylists;
        public bool EnabledFirebaseAnalytics = true;
        public bool EnabledSharingPlaylistLink = true;
        public string PlaylistShareUrl = "https://sampleapp.example/share/playlist/";
        /// <summary>
        /// Internal, so Newtonsoft's default contract does not fill it from JSON, and it keeps its
        /// initial true.
        /// </summary>
        internal bool EnabledShareQuoteAsUrl = true;
        public string QuoteShareUrl = "https://sampleapp.example/share/quote/";
        public string FeedPostShareUrl = "https://sampleapp.example/share/feed/post/";
        public string FeedCommentShareUrl = "https://sampleapp.example/share/feed/comment/";
        public bool HideQuoteLikes;
        public string InstagramFollowLink = "instagram://user?username=sampleapp";
        public string InstagramDirectLink = "https://www.instagram.com/sampleapp";
        public int GiftHomeScreenEnters;
        public int minPasswordLength = 8;
        public int SearchDelayMllis = 1000;
        public List<PaymentItem> PaymentOffers;
        public ReportSettings ReportSettings;
        public bool CategoryRefreshTimestampVisible = true;
        public FeedbackSettings FeedbackSettings;
        public RateThisAppSettings RateThisAppSettings;
        public bool EnabledDebugMenu;
        /// <summary>
        /// UISettings and ReminderSettings start as new objects, so they are non-null when omitted;
        /// ReportSettings, FeedbackSettings, RateThisAppSettings and PaymentOffers stay null in
        /// that case.
        /// </summary>
        public UISettings UISettings = new UISettings();
        public ReminderSettings ReminderSettings = new ReminderSettings();
        public string FAQLink;
        public bool ShowGoPremiumPopupInFunnel = true;
        public bool ForceTrialInFunnel = true;
        public int HideAddButtonsAfterDays = 2;
        public string ContactUsLink = "https://samplesupport.example/support?user_id=";
        public bool reloginAfterDay = true;
    }

    /// <summary>
    /// Report access settings: a flag for everyone plus a list of long ids.
    /// </summary>
    public class ReportSettings
    {
        public bool EnabledForAll;
        public List<long> AvailableToUsers;
    }

    public class FeedbackSettings
    {
        public string Url;
        public long Id;
    }

    /// <summary>
    /// Each default applies separately when the JSON object omits that field, for example MinLikes
    /// 7 and SuccessRateAgainDelayInDays 90.
    /// </summary>
    public class RateThisAppSettings
    {
        public bool Enabled = true;
        public int MinLikes = 7;
        public int SuccessRateAgainDelayInDays = 90;
        public int FailRageAgainDelayInDays = 10;
        public bool StreakIncreaseEnabled = true;
        public int DaysAfterRegistration = 1;
    }

    public class UISettings
    {
        public bool ShowQuoteAuthorUnderline = true;
        public bool ShowAuthorOccupations = true;
    }

    /// <summary>
    /// Starts from initialized values that each JSON field overrides on its own.
    /// </summary>
    public class ReminderSettings
    {
        public bool EnabledYourPrinciplesNotification;
        public int StartHour = 9;
        public int EndHour = 21;
        public int StartNumberOfNotifications = 1;
        public int MaxNotifications = 10;
        public int StartHourForReflectReminder = 9;
        public int ScheduleReflectRemindersForDays = 7;
    }
}
