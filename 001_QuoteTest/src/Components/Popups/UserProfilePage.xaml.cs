/*
 * A settings and profile popup that loads its rows from the user, payment, theme, playlist and
 * dynamic-settings singletons and sends taps to analytics, popups, the launcher or the in-app
 * browser. Init fills every row from current state. It runs from the constructor and again on each
 * FeatureStatsUpdated event, while UserUpdated refreshes only the secure-account and restore rows.
 * OnAppearing and OnDisappearing add and remove those two subscriptions. The reminders tutorial
 * object is created in Init, started during layout and disposed when the popup disappears.
 */
using System;
using System.Diagnostics;
using QuoteTest.Components.Popups.Payments;
using QuoteTest.Components.Popups.SettingsPopup;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Browser;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Utilities.RateThisApp;
using QuoteTest.Scripts.Utilities.Themes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TutorialStep = QuoteTest.Scripts.Models.TutorialStep;

namespace QuoteTest.Components.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfilePage : Rg.Plugins.Popup.Pages.PopupPage, IRPopup
    {
        /// <summary>
        /// Tutorial created in Init and started on every layout pass. OnDisappearing disposes it
        /// and sets it to null, so the null check in LayoutChildren stops a disposed tutorial from
        /// being started again.
        /// </summary>
        TutorialStep.ShowRemindersInSettingsTutorial showRemindersInSettingsTutorial;

        public UserProfilePage()
        {
            // Must run before Init, because Init reads and writes the named elements that
            // InitializeComponent creates from the XAML.
            InitializeComponent();
            Init();
        }

        protected void OnBtnRestorePurchasesClicked(object sender, EventArgs e)
        {
            PaymentModel.Instance.RestorePurchases();
        }

        async void OnBtnLogoutClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.Logut);
            // The popup is closed first, and only then is the user logged out and the app's login
            // flow started.
            await PopupManager.PopModalAsync();
            UserModel.Instance.Logout();
            ((App)Application.Current).Login();
        }

        async void OnBtnBack(object sender, EventArgs e)
        {
            await PopupManager.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // These handlers are on singletons, so OnDisappearing must remove them; otherwise the
            // singletons keep this page referenced and keep updating it after it closes.
            UserModel.Instance.UserUpdated += UserUpdated;
            UserModel.Instance.FeatureStatsUpdated += Init;
        }

        void Init()
        {
            UsernameSettings.ActionText = UserModel.Instance.Username;
            listViewType.IsToggled = PlaylistUtil.UserCardView;
            themeElement.IsToggled = ThemeManager.Instance.GetCurrentThemeMode() == ThemeManager.ThemeMode.Dark;
            goPremiumFooter.IsVisible = !UserModel.Instance.FeatureStatus.premium;

            UpdateSecureButton();
            UpdateRestoreButton();

            goPremiumFooter.Reson = GoPremiumReasons.Content;

            FeedbackHolder.IsVisible = SettingsModel.Instance.DynamicSettings.FeedbackSettings != null &&
                                       !string.IsNullOrEmpty(SettingsModel.Instance.DynamicSettings.FeedbackSettings.Url);
            // Order matters here: UpdateInstagramHolder reads the visibility of the rate and
            // feedback rows, so both must be set before it runs.
            UpdateRateThisAppElement();
            UpdateInstagramHolder();
            DebugOptions.IsVisible = SettingsModel.Instance.DynamicSettings.EnabledDebugMenu;
            FaqHolder.IsVisible = !string.IsNullOrEmpty(SettingsModel.Instance.DynamicSettings.FAQLink);

            showRemindersInSettingsTutorial = new TutorialStep.ShowRemindersInSettingsTutorial(this);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The layout is designed for a 414-unit width and then scaled to fit the real width.
            const double myWidth = 414;

            // Adjust for small screens
            double scale = width / myWidth;

            // A width of zero or less would give a scale of zero or less, so the scale falls back
            // to 1 in that case.
            if (scale <= 0)
                scale = 1;

            // The children are laid out at the design width with the height stretched by the
            // inverse of the scale, and MainContent is then scaled down to fit. For example, a
            // width of 375 gives a scale of about 0.906, so a height of 800 is laid out as about
            // 883 and shrinks back to 800.
            base.LayoutChildren(x, y, myWidth, height / scale);

            MainContent.Scale = scale;

            if (showRemindersInSettingsTutorial != null)
            {
                showRemindersInSettingsTutorial.Start();
            }
        }

        void UpdateInstagramHolder()
        {
            // This only changes the separator when both rows above are hidden; otherwise the
            // separator set in the XAML stays.
            if (RateThisApp.IsVisible == false && FeedbackHolder.IsVisible == false)
            {
                InstagramHolder.SeparatorType = SeparatorType.MidleAndEnd;
            }
        }

        void UpdateRateThisAppElement()
        {
            // The row's visibility follows RateThisAppManager.IsEnabled, and its label is set only
            // on the two mobile platforms; on any other platform the label set in the XAML stays.
            RateThisApp.IsVisible = RateThisAppManager.IsEnabled;

            if (Device.RuntimePlatform == "iOS")
            {
                RateThisApp.ActionText = "Apple Store";
            }
            else if (Device.RuntimePlatform == "Android")
            {
                RateThisApp.ActionText = "Google Play";
            }
        }

        void UpdateRestoreButton()
        {
            // The restore-purchases row is hidden for premium users, the same rule Init uses for
            // the go-premium footer.
            RestoreHolder.IsVisible = !UserModel.Instance.FeatureStatus.premium;
        }

        protected async void OnGiftButtonClicked(object sender, EventArgs e)
        {
            await PopupManager.PushModalAsync(new ClaimGiftPopup());
        }

        protected async void onKindleImportClicked(object sender, EventArgs e)
        {
        }

        protected async void onImportKindleFromFile(object sender, EventArgs r)
        {
        }

        /// <summary>
        /// Throws on every call; because the handler is async void, the exception reaches the UI
        /// synchronization context instead of a caller.
        /// </summary>
        protected async void onExceptionClicked(object sender, EventArgs eventArgs)
        {
            throw new Exception("Clicked on Exception");
        }

        public void OnSwiped(object sender, EventArgs e)
        {
            CloseButton.Close(sender);
        }

        public void OnToggleChanged(object sender, EventArgs eventArgs)
        {
            // The analytics event is sent only when the toggle differs from the stored preference,
            // so setting IsToggled in Init to the same value sends no event.
            if (listViewType.IsToggled != PlaylistUtil.UserCardView)
            {
                AnalyticsTracker.SendEvent("SwitchPlaylistView", "UseCardView", listViewType.IsToggled.ToString());
            }

            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.SwitchTheme);
            PlaylistUtil.UserCardView = listViewType.IsToggled;
        }

        public void OnDarkThemeChanged(object sender, EventArgs eventArgs)
        {
            // The toggle maps to Dark when on and Light when off. The theme is changed and the
            // event sent only when this differs from the current mode, so setting the toggle in
            // Init does not re-apply the theme.
            ThemeManager.ThemeMode newTheme = themeElement.IsToggled ? ThemeManager.ThemeMode.Dark : ThemeManager.ThemeMode.Light;

            if (ThemeManager.Instance.GetCurrentThemeMode() != newTheme)
            {
                ThemeManager.Instance.SetThemeMode(newTheme);
                AnalyticsTracker.SendEvent("Switch Thme", "isDarkMode", themeElement.IsToggled.ToString());
            }

            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.SwitchTheme);
        }

        public void OnUnlockAllClicked(object sender, EventArgs eventArgs)
        {
            UserModel.Instance.ChangeLockState(true);

        }

        public void OnLockAllClicked(object sender, EventArgs eventArgs)
        {
            UserModel.Instance.ChangeLockState(false);

        }

        public async void OnBtnSupportClicked(object sender, EventArgs eventArgs)
        {
            AnalyticsTracker.SendEvent("OnSupportClicked");

            // Opens a mail draft whose subject carries the user's id, so support requests can be
            // matched to an account.
            await Launcher.OpenAsync(new Uri($"mailto:help@support.example?subject=Support ID: {UserModel.Instance.UserId}"));
        }

        public async void OnBtnGoPremiumClicked(object sender, EventArgs e)
        {
            await PopupManager.PushModalAsync(new GoPremiumPopup(PaymentModel.Instance.PaymentItems, GoPremiumReasons.UserProfile));
        }

        async void btnSecureAccount_Clicked(object sender, EventArgs e)
        {
            await PopupManager.PushModalAsync(new SecureAccountPopup(true, null));
        }

        void UserUpdated()
        {
            UpdateSecureButton();
            UpdateRestoreButton();
        }

        /// <summary>
        /// Shows one of two states: an enabled, clickable "Secure" action, or a disabled preview
        /// marked as secured. It runs from Init and again on every UserUpdated event.
        /// </summary>
        void UpdateSecureButton()
        {
            if (UserModel.Instance.IsAccountSecured == false)
            {
                SecureAccount.ActionType = ActionType.Click;
                SecureAccount.IsEnabled = true;
                SecureAccount.ActionText = "Secure";
            }
            else
            {
                SecureAccount.ActionType = ActionType.Preview;
                SecureAccount.IsEnabled = false;
                SecureAccount.ActionText = "✔️ Account Secured";
            }
        }

        void OnShareApp(object sender, EventArgs eventArgs)
        {
            AnalyticsTracker.SendEvent("ShareAppClicked");
            Scripts.Utilities.Share.ShareService.ShareText("Check out this app: " +
                SettingsModel.Instance.DynamicSettings.shareLink);
        }

        async void OnGiveFeedbackClicked(object sender, EventArgs eventArgs)
        {
            AnalyticsTracker.SendEvent("GiveFeedbackClicked");

            // This row is shown only when FeedbackSettings is not null and its Url is not empty,
            // so a tap can only happen when the URL exists.
            string link = SettingsModel.Instance.DynamicSettings.FeedbackSettings.Url;

            // Add id
            link = InAppBrowser.AddParameters(link, "userId", UserModel.Instance.UserId.ToString(), true);

            // Add premium status
            link = InAppBrowser.AddParameters(link, "isPremium", UserModel.Instance.FeatureStatus.premium.ToString(), false);
            link = InAppBrowser.AddParameters(link, "numLikedQuotes", PlaylistsModel.Instance.LikedQuotesPlaylist.Quotes.Count.ToString(), false);

            await InAppBrowser.OpenUrl(link);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            UserModel.Instance.UserUpdated -= UserUpdated;
            UserModel.Instance.FeatureStatsUpdated -= Init;
            // There is no null check here, so this relies on Init having created the tutorial
            // before the popup disappears.
            showRemindersInSettingsTutorial.Dispose();
            showRemindersInSettingsTutorial = null;
        }

        public void OnSleep()
        {
        }

        public void OnResume()
        {
            // Resuming the app refreshes the reminder settings row, which may have changed while
            // the app was in the background.
            ReminderSettings.Refresh();
        }

        async void OnFollowUsOnInstagram(object sender, EventArgs e)
        {
            AnalyticsTracker.SendEvent("FollowUsOnInstagramClicked");

            try
            {
                // The deep link is tried first through the system launcher. If it fails, the error
                // is logged and the direct web link opens in the in-app browser instead.
                string instagramDeeplink = SettingsModel.Instance.DynamicSettings.InstagramFollowLink;
                await Xamarin.Essentials.Launcher.OpenAsync(new Uri(instagramDeeplink));
            }
            catch (Exception exp)
            {
                AnalyticsTracker.TrackError(exp, null);
                await InAppBrowser.OpenUrl(SettingsModel.Instance.DynamicSettings.InstagramDirectLink);
            }
        }

        void RateThisApp_OnTapped(object sender, EventArgs e)
        {
            AnalyticsTracker.SendEvent("RateThisAppClicked");
            RateThisAppManager.Rate();
        }

        void FaqHolder_OnTapped(object sender, EventArgs e)
        {
            AnalyticsTracker.SendEvent("FAQClicked");
            // The returned task is not awaited, so this handler returns before the browser opens.
            // The row is shown only when FAQLink is not empty.
            InAppBrowser.OpenUrl(SettingsModel.Instance.DynamicSettings.FAQLink);
        }

        void Relogin_Clicked(object sender, EventArgs e)
        {
            Application.Current.Relogin();
        }

        public bool CloseOnNavigationClick()
        {
            // The three IRPopup queries below all return true, so this popup closes on navigation
            // taps, on relogin and on the back button.
            return true;
        }

        public bool CloseOnRelogin()
        {
            return true;
        }

        public void OnCloseOnRelogin()
        {
        }

        public void OnClose()
        {
        }

        public bool CloseOnBackButtonPressed()
        {
            return true;
        }

        void OneSettingsElement_OnTapped(object sender, EventArgs e)
        {
        }
    }
}
