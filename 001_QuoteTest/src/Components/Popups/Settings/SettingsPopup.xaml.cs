/*
 * Builds the settings popup: it fills its rows from the current user, dynamic settings, theme and
 * habit display options, and routes each tap to analytics, the in-app browser, payment or account
 * actions, or another popup. The constructor and the FeatureStatsUpdated event both run Init,
 * while UserUpdated refreshes only the account and restore rows. Both subscriptions are added in
 * OnAppearing and removed in OnDisappearing, so they last only while the popup is shown. Layout is
 * drawn at a fixed design width and then scaled to fit the screen.
 */
using System;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Utilities;
using Rg.Plugins.Popup.Services;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using System.Collections.Generic;
using SkiaSharp.Views.Forms;
using FFImageLoading;
using FFImageLoading.Cache;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace QuoteTest.Components.Popups.Settings
{
    public partial class SettingsPopup : Rg.Plugins.Popup.Pages.PopupPage, IRPopup

    {
        public SettingsPopup()
        {
            InitializeComponent();
            // Init reads named elements, so it must run after InitializeComponent has created
            // them.
            Init();
        }

        private void OnBtnRestorePurchasesClicked(object sender, EventArgs e)
        {
            Scripts.Payments.PaymentModel.Instance.RestorePurchases();
        }

        private async void OnBtnLogoutClicked(object sender, EventArgs e)
        {
            // The order matters: the popup closes first, then the tracking id and user session are
            // cleared, and only then does the app return to its login flow.
            Scripts.Utilities.Analytics.UserInteractionAnalyticTracking.TrackInteraction(Scripts.Utilities.Analytics.UserInteractionAnalyticTracking.Type.Tap, Scripts.Utilities.Analytics.UserInteractionAnalyticTracking.InteractiveElement.Logut);
            await PopupManager.PopModalAsync(true);
            Scripts.Utilities.Analytics.ServerEventTracker.RemoveUniqueTrackingId();
            Scripts.Models.UserModel.Instance.Logout();
            ((App)Xamarin.Forms.Application.Current).Login();
        }

        private async void OnBtnBack(object sender, EventArgs e)
        {
            await PopupManager.PopModalAsync(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A handler added here is removed in OnDisappearing. Without that pairing, each time
            // the popup reappeared it would add another handler, and the singleton models would
            // keep the closed popup alive.
            Scripts.Models.UserModel.Instance.UserUpdated += UserUpdated;
            Scripts.Models.UserModel.Instance.FeatureStatsUpdated += Init;
        }

        private void Init()
        {
            // UpdateInstagramHolder reads FeedbackHolder.IsVisible, so the feedback visibility has
            // to be set first. A null FeedbackSettings or an empty Url hides the feedback row.
            InitThemePicker();
            UpdateSecureButton();
            UpdateRestoreButton();
            FeedbackHolder.IsVisible = Scripts.Models.SettingsModel.Instance.DynamicSettings.FeedbackSettings != null && !string.IsNullOrEmpty(Scripts.Models.SettingsModel.Instance.DynamicSettings.FeedbackSettings.Url);
            UpdateInstagramHolder();
            DebugOptions.IsVisible = Scripts.Models.SettingsModel.Instance.DynamicSettings.EnabledDebugMenu;
            FaqHolder.IsVisible = !string.IsNullOrEmpty(Scripts.Models.SettingsModel.Instance.DynamicSettings.FAQLink);

            ShowAddHabit.IsToggled = HabitVisualSettings.Instance.ShowAddHabit;
            ShowPrincipleButton.IsToggled = HabitVisualSettings.Instance.ShowPrincipleButton;
            ShowEmptyPrinciples.IsToggled = HabitVisualSettings.Instance.ShowEmptyPrinciple;
        }

        private void InitThemePicker()
        {
            // The picker shows the enum names as text. ThemeElement_OnPickerSelectedIndexChanged
            // turns the chosen string back into a ThemeMode by matching names, so these strings
            // must stay equal to ThemeMode.ToString().
            List<string> list = new List<string> { Scripts.Utilities.Themes.ThemeManager.ThemeMode.System.ToString(), Scripts.Utilities.Themes.ThemeManager.ThemeMode.Light.ToString(), Scripts.Utilities.Themes.ThemeManager.ThemeMode.Dark.ToString() };
            themeElement.PickerItemSource = list;
            // The index is -1 if the current mode's name is not in the list.
            themeElement.PickerSelectedIndex = list.IndexOf(Scripts.Utilities.Themes.ThemeManager.Instance.GetCurrentThemeMode().ToString());
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Content is laid out at ViewUtility.MadeForWidth and then scaled by this factor. For
            // example, with a scale of 2 and a height of 800, children are laid out 400 high and
            // MainContent.Scale of 2 stretches them back to 800.
            var scale = Scripts.Utilities.ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the safe-area insets shrink the layout box. With a top inset of 44, a
                // bottom inset of 34 and a height of 900, y moves down by 44 and the height
                // becomes 822.
                var inset = Page.SafeAreaInsets(On<iOS>());

                y += inset.Top;
                height -= (inset.Bottom + inset.Top);
            }


            // The height is divided by the scale so that, once the content is scaled up again, it
            // fills exactly the space that is available.
            base.LayoutChildren(x, y, Scripts.Utilities.ViewUtility.MadeForWidth, height / scale);
            MainContent.Scale = scale;
        }

        private void UpdateInstagramHolder()
        {
            // This only changes the separator when the feedback row is hidden. Nothing resets it
            // to another type if feedback becomes visible on a later Init.
            if (!FeedbackHolder.IsVisible)
            {
                InstagramHolder.SeparatorType = Renderers.SeparatorType.MidleAndEnd;
            }
        }

        private void UpdateRestoreButton()
        {
            // Restore purchases is shown only to users whose feature status is not premium.
            // UserUpdated and Init re-run this so the row can hide after a purchase is restored.
            RestoreHolder.IsVisible = !Scripts.Models.UserModel.Instance.FeatureStatus.premium;
        }

        protected async void OnGiftButtonClicked(object sender, EventArgs e)
        {
            await PopupManager.PushModalAsync(new Payments.ThankYouPopup());
        }

        protected async void onExceptionClicked(object sender, EventArgs eventArgs)
        {
            throw new Exception("Clicked on Exception");
        }

        /// <summary>
        /// Swiping removes this page directly, while the back button pops the top modal instead.
        /// </summary>
        public async void OnSwiped(object sender, EventArgs e)
        {
            await PopupManager.RemovePageAsync(this);
        }


        public void OnUnlockAllClicked(object sender, EventArgs eventArgs)
        {
            // Unlock passes true and lock passes false to the same ChangeLockState call.
            Scripts.Models.UserModel.Instance.ChangeLockState(true);
        }

        public void OnLockAllClicked(object sender, EventArgs eventArgs)
        {
            Scripts.Models.UserModel.Instance.ChangeLockState(false);
        }

        public void ScheduleNotificationsClicked(object sender, EventArgs eventArgs)
        {
            Scripts.LocalNotificationScheduler.ReflectNotificationSchedulerService.ScheduleNotifications();
        }

        public async void OnBtnSupportClicked(object sender, EventArgs eventArgs)
        {
            Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("OnSupportClicked");

            try
            {
                // The user id is appended right after ContactUsLink with no separator, so the link
                // itself must end in a form that accepts the id.
                await Scripts.Utilities.Browser.InAppBrowser.OpenUrl(Scripts.Models.SettingsModel.Instance.DynamicSettings.ContactUsLink + Scripts.Models.UserModel.Instance.UserId);
            }
            catch (Exception e)
            {
                // Failures to open the browser are only reported, and the popup stays as it was.
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(e);
            }
        }

        private async void btnSecureAccount_Clicked(object sender, EventArgs e)
        {
            // This and RestoreAccount_OnTapped open the same popup type and differ only in the
            // first constructor argument.
            await PopupManager.PushModalAsync(new SecureAccountPopup(true, null));
        }

        /// <summary>
        /// Runs on UserModel.UserUpdated and refreshes only the rows that depend on the user, not
        /// the whole form.
        /// </summary>
        private void UserUpdated()
        {
            UpdateSecureButton();
            UpdateRestoreButton();
        }

        private void UpdateSecureButton()
        {
            // An unsecured account gets a clickable row. A secured one becomes a disabled preview
            // row with a check mark, so the secure flow cannot be opened again from here.
            if (!Scripts.Models.UserModel.Instance.IsAccountSecured)
            {
                SecureAccount.ActionType = Renderers.ActionType.Click;
                SecureAccount.IsEnabled = true;
                SecureAccount.ActionText = "Not Secured";
            }
            else
            {
                SecureAccount.ActionType = Renderers.ActionType.Preview;
                SecureAccount.IsEnabled = false;
                SecureAccount.ActionText = "✔\uFE0F Account Secured";
            }
        }

        private void OnShareApp(object sender, EventArgs eventArgs)
        {
            try
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("ShareAppClicked");
                 // The share link is joined to a fixed prefix, and any exception from sharing is
                 // tracked instead of thrown.
                 Scripts.Utilities.Share.ShareService.ShareText("Check out this app: " + Scripts.Models.SettingsModel.Instance.DynamicSettings.shareLink);
            }
            catch (Exception e)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(e);
            }
        }

        private async void OnGiveFeedbackClicked(object sender, EventArgs eventArgs)
        {
            try
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("GiveFeedbackClicked");
                // The URL is built from the inside out: userId is added first (the only call
                // passed true), then isPremium, then numLikedQuotes. A null FeedbackSettings or
                // playlist throws here and is caught below. Init hides this row when
                // FeedbackSettings or its Url is missing.
                await Scripts.Utilities.Browser.InAppBrowser.OpenUrl(Scripts.Utilities.Browser.InAppBrowser.AddParameters(Scripts.Utilities.Browser.InAppBrowser.AddParameters(
                    Scripts.Utilities.Browser.InAppBrowser.AddParameters(Scripts.Models.SettingsModel.Instance.DynamicSettings.FeedbackSettings.Url, "userId", Scripts.Models.UserModel.Instance.UserId.ToString(), true), "isPremium",
                    Scripts.Models.UserModel.Instance.FeatureStatus.premium.ToString(), false), "numLikedQuotes", Scripts.Models.Playlists.PlaylistsModel.Instance.LikedQuotesPlaylist.Quotes.Count.ToString(), false));
            }
            catch (Exception e)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(e);
            }
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Scripts.Models.UserModel.Instance.UserUpdated -= UserUpdated;
            Scripts.Models.UserModel.Instance.FeatureStatsUpdated -= Init;
        }

        /// <summary>
        /// Both lifecycle hooks required by IRPopup do nothing for this popup.
        /// </summary>
        public void OnSleep() { }
        public void OnResume() { }

        private async void OnFollowUsOnInstagram(object sender, EventArgs e)
        {
            Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("FollowUsOnInstagramClicked");
            try
            {
                // The Uri constructor and the launcher can both throw, for example on a malformed
                // follow link. Either failure falls back to the direct link.
                await Xamarin.Essentials.Launcher.OpenAsync(new Uri(Scripts.Models.SettingsModel.Instance.DynamicSettings.InstagramFollowLink));
            }
            catch (Exception ex)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(ex);
                // The fallback runs inside the catch block and is not guarded itself, so if it
                // fails the exception leaves this async void handler.
                await Scripts.Utilities.Browser.InAppBrowser.OpenUrl(Scripts.Models.SettingsModel.Instance.DynamicSettings.InstagramDirectLink);
            }
        }

        private void FaqHolder_OnTapped(object sender, EventArgs e)
        {
            Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("FAQClicked");
            // Init shows this row only when FAQLink is non-empty, so the link is expected to be
            // set whenever this handler is reached.
            Scripts.Utilities.Browser.InAppBrowser.OpenUrl(Scripts.Models.SettingsModel.Instance.DynamicSettings.FAQLink);
        }

        private void Relogin_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Application.Current.Relogin();
        }
        /// <summary>
        /// These IRPopup answers let navigation taps, relogin and the back button all close this
        /// popup.
        /// </summary>
        public bool CloseOnNavigationClick()
        {
            return true;
        }

        public bool CloseOnRelogin()
        {
            return true;
        }

        public void OnCloseOnRelogin() { }

        public void OnClose()
        {
        }

        public bool CloseOnBackButtonPressed()
        {
            return true;
        }

        private async void RemindersPopup_OnTapped(object sender, EventArgs e)
        {
            // The reminder and account info popups are opened through their own static Show
            // methods, not through PopupManager.
            await Components.Popups.RemindersPopup.RemindersPopup.Show();
        }

        private async void UsernameSettings_OnTapped(object sender, EventArgs e)
        {
            await Components.Popups.AccountInfo.AccountInfoPopup.Show(Scripts.Models.UserModel.Instance.User);
        }

        private async void RestoreAccount_OnTapped(object sender, EventArgs e)
        {
            await PopupManager.PushModalAsync(new SecureAccountPopup(false, null));
        }

        private void OnFinishUnprocessedTransactionClear(object sender, EventArgs e)
        {
            Scripts.Payments.PaymentModel.Instance.FinishUnprocessedTransactions();
        }
        private void OnKeepDisplayOn(object sender, EventArgs e)
        {
            // Sets KeepScreenOn to true, and nothing in this popup sets it back to false.
            Xamarin.Essentials.DeviceDisplay.KeepScreenOn = true;
        }

        private void ShowPrincipleButton_OnOnTapped(object sender, EventArgs e)
        {
            // The old value is kept so that an event is sent only when the stored setting actually
            // changes. Because the value is a bool, !oldvalue then equals the new value. If Init's
            // IsToggled assignment raises this handler, the values match and nothing is sent.
            var oldvalue = HabitVisualSettings.Instance.ShowPrincipleButton;
            HabitVisualSettings.Instance.ShowPrincipleButton = ShowPrincipleButton.IsToggled;
            if (HabitVisualSettings.Instance.ShowPrincipleButton != oldvalue)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("ShowPrincipleButton_Toggle", "newValue", (!oldvalue).ToString());
             }
        }

        private void ShowAddHabit_OnOnToggle(object sender, EventArgs e)
        {
            var oldvalue = HabitVisualSettings.Instance.ShowAddHabit;
            // This follows the same pattern as the principle toggle: store the value, then report
            // it only if it changed.
            HabitVisualSettings.Instance.ShowAddHabit = ShowAddHabit.IsToggled;
            if (HabitVisualSettings.Instance.ShowAddHabit != oldvalue)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("ShowAddHabitButton_Toggle", "newValue", (!oldvalue).ToString());
            }
        }

        private void ShowEmptyPrinciples_OnOnToggle(object sender, EventArgs e)
        {
            var oldvalue = HabitVisualSettings.Instance.ShowEmptyPrinciple;
            // Here too, the analytics event fires only when the stored value differs from the
            // previous one.
            HabitVisualSettings.Instance.ShowEmptyPrinciple = ShowEmptyPrinciples.IsToggled;
            if (HabitVisualSettings.Instance.ShowEmptyPrinciple != oldvalue)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("ShowEmptyPrinciplesButton_Toggle", "newValue", (!oldvalue).ToString());
            }
        }

        private void ThemeElement_OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // If PickerSelectedIndex is -1 or out of range, the indexer throws and the catch
                // only tracks it.
                var value = (string)themeElement.PickerItemSource[themeElement.PickerSelectedIndex];
                foreach (var mode in ((Scripts.Utilities.Themes.ThemeManager.ThemeMode[])Enum.GetValues(typeof(Scripts.Utilities.Themes.ThemeManager.ThemeMode))).Cast<Scripts.Utilities.Themes.ThemeManager.ThemeMode>())
                {
                    if (mode.ToString().Equals(value))
                    {
                        // Re-selecting the current mode, which happens when InitThemePicker sets
                        // the index, returns early. This avoids reapplying the theme and sending a
                        // ChangeAppTheme event.
                        if (Scripts.Utilities.Themes.ThemeManager.Instance.GetCurrentThemeMode() == mode)
                        {
                            return;
                        }
                        Scripts.Utilities.Themes.ThemeManager.Instance.SetThemeMode(mode);
                        // The popup background is read again from resources after the mode
                        // changes, so this already-open popup takes on the new theme's color.
                        BackgroundColor = Components.Utilities.ColorUtil.GetFromResources("DefaultPopupBackgroundColor");
                        Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("ChangeAppTheme", "newTheme", value);
                        // Names are unique within the enum, so the loop stops at the first match.
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(exception);
            }
        }

        private async void PrivacyPolicy_OnOnTapped(object sender, EventArgs args)
        {
            Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("OnPrivacyPolicyClicked");

            try
            {
                // This and the terms handler follow the support pattern: send an event first, then
                // open the link, and track any failure instead of rethrowing it.
                await Scripts.Utilities.Browser.InAppBrowser.OpenUrl(Scripts.Models.SettingsModel.Instance.DynamicSettings.privacyPoliceUrl);
            }
            catch (Exception e)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(e);
            }
        }

        private async void TermsOfService_OnOnTapped(object sender, EventArgs prod)
        {
            Scripts.Utilities.Analytics.AnalyticsTracker.SendEvent("OnTermsOfServiceClicked");

            try
            {
                await Scripts.Utilities.Browser.InAppBrowser.OpenUrl(Scripts.Models.SettingsModel.Instance.DynamicSettings.termsOfServiceUrl);
            }
            catch (Exception e)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(e);
            }
        }
    }
}
