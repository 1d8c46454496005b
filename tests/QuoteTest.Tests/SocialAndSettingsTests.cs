/*
 * Checks the social and settings features from the user's side: feed posts and comments, the
 * inbox, the username, settings, reminders, scheduled local notifications and incoming links. Most
 * tests start a new user under the first-session tutorial and open popups through their static
 * Show methods, letting AppHarness.Done pump the main loop until each one is up. Results are read
 * off the screen, the models, the device's notification list, started intents and opened links.
 * Where two users are needed, one test starts the app more than once and reuses a data folder to
 * come back as the first user. Billing purchases, the theme and the tap handler are undone in
 * finally blocks, because all tests share process state.
 */
using Android.Content;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.AccountInfo;
using QuoteTest.Components.Popups.Feed;
using QuoteTest.Components.Popups.Inbox;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Components.Popups.RemindersPopup;
using QuoteTest.Components.Popups.Settings;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.LocalNotificationScheduler;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Utilities.LocalNotifications;
using QuoteTest.Scripts.Utilities.Share;
using QuoteTest.Scripts.Utilities.Themes;
using QuoteTestDevice;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace QuoteTest.Tests
{
    /// <summary>
    /// Feed, inbox, account, settings, reminders, local notifications, links.
    /// </summary>
    [Collection("app")]
    public class SocialAndSettingsTests
    {
        /// <summary>
        /// The lines the device lists for the notifications the app has scheduled.
        /// </summary>
        static List<string> Notifications(Phone phone) => phone.Notifications().Split('\n').Where(l => char.IsDigit(l[0])).ToList();

        [Fact]
        public void QuotePostIsVotedCommentedAndDeleted()
        {
            var phone = AppHarness.StartUnderTutorial();
            var quote = AppHarness.Done(phone, QuotesModel.Instance.GetFullQuote(4));
            AppHarness.Done(phone, CreateQuotePostPopup.Show(quote));
            // A reflection of spaces only leaves the Post button disabled; Tap reports that in the
            // string it returns.
            phone.Type("QuoteReflection  ");
            Assert.StartsWith("disabled", phone.Tap("BtnPost"));
            phone.Type("QuoteReflection It keeps me calm at work");
            phone.Tap("BtnPost");
            // The user's only post carries quote 4, the quote it was written on.
            var post = AppHarness.Done(phone, FeedModel.Instance.GetPersonalPostsAsync()).Single();
            Assert.Equal(4, post.quote.id);

            AppHarness.Done(phone, FeedPostPopup.ShowPost(post));
            // "Add a comment" marks the post as loaded, before the vote and comment taps.
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Add a comment")));
            phone.Tap("VoteUpArrow");
            phone.Tap("Add a comment");
            phone.Type("CommentEditor Same for me");
            phone.Tap("BtnPostComment");
            // The comment shows in quotes on screen; the vote is then read back from the server as
            // a count of one.
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("\"Same for me\"")));
            Assert.Equal(1, AppHarness.Done(phone, FeedModel.Instance.GetPersonalPostsAsync()).Single().NumVotes);

            phone.Tap("BtnMoreOptions");
            phone.Tap("Delete");
            phone.Tap("Yes");
            // A deleted comment stays in the thread as a removal notice.
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("[comment was removed by user]")));

            AppHarness.Done(phone, FeedPostOptionsPopup.Show(post));
            // The label is matched in quotes, so this checks the exact "Save" option, which the
            // user's own post does not offer, and not any text containing the word.
            Assert.DoesNotContain("\"Save\"", phone.Screen());
            phone.Tap("Delete");
            phone.Tap("Yes");
            // Each check inside WaitFor fetches the personal posts again, until the delete has
            // reached the server.
            Assert.True(AppHarness.WaitFor(phone, () => AppHarness.Done(phone, FeedModel.Instance.GetPersonalPostsAsync()).Count == 0));

            // The deleted post, opened again (as from an older message), offers no comment box.
            phone.Back();
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<FeedPostPopup>() == null));
            AppHarness.Done(phone, FeedPostPopup.ShowPost(post.Id));
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is FeedPostPopup));
            // A fixed wait gives the reopened post time to load, so the missing comment box is
            // checked after loading and not before it.
            phone.Wait(1.5);
            Assert.DoesNotContain("Add a comment", phone.Screen());
            phone.Quit();
        }

        [Fact]
        public void ACommentOnMyPostReachesMyInboxAndOpensThePost()
        {
            // The author's folder is kept so the app can start again as the same user after
            // another user has commented.
            var authorData = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.StartUnderTutorial(authorData);
            // The author's post is made through the model, not the UI; only its id is carried to
            // the second user.
            AppHarness.Done(phone, FeedModel.Instance.CreateQuotePost(7, "Start with what is right"));
            var postId = AppHarness.Done(phone, FeedModel.Instance.GetPersonalPostsAsync()).Single().Id;
            phone.Quit();

            // Without a folder argument, this is a new user in a new data folder.
            phone = AppHarness.StartUnderTutorial();
            AppHarness.Done(phone, FeedPostPopup.ShowPost(postId));
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Start with what is right")));
            phone.Tap("Add a comment");
            phone.Type("CommentEditor Well said");
            phone.Tap("BtnPostComment");
            var post = PopupManager.FindOpenedPopup<FeedPostPopup>().FeedPostWrapper;
            // The post's saved state is fetched before its options popup is shown.
            AppHarness.Done(phone, FeedModel.Instance.RetrivePostSavedInfo(post));
            AppHarness.Done(phone, FeedPostOptionsPopup.Show(post));
            phone.Tap("Save");
            Assert.True(AppHarness.WaitFor(phone, () => FeedModel.Instance.IsSaved(post)));
            // The saved list on the server holds just this post.
            Assert.Equal(postId, AppHarness.Done(phone, FeedModel.Instance.GetSavedPosts()).Single().Id);
            // Another user's quote post becomes a principle with the post's quote.
            AppHarness.Done(phone, FeedPostOptionsPopup.Show(post));
            phone.Tap("Add as Principle");
            // The principle popup opens with its title editor filled with the post's quote.
            Assert.Equal(post.quote.text, AppHarness.Opened<AddPrinciplePopup>(phone).FindByName<Editor>("PrincipleTitle").Text);
            phone.Quit();

            phone = AppHarness.Start(authorData);
            // With the author's folder, Start alone brings back the tutorial overlay, followed by
            // the notification holder on the main screen.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<TutorialOverlay>() != null));
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("NotificationHolder")));
            AppHarness.Done(phone, InboxPopup.Show());
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("replied to your post.")));
            phone.Tap("MessageText");
            // Tapping the inbox message opens the post with the other user's comment.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<FeedPostPopup>() != null && phone.Screen().Contains("\"Well said\"")));
            phone.Quit();
        }

        [Fact]
        public void UsernameIsChangedAndAnEmptyNameIsRefused()
        {
            var phone = AppHarness.StartUnderTutorial();
            AppHarness.Done(phone, AccountInfoPopup.Show(UserModel.Instance.User));
            phone.Tap("EditIcon");
            phone.Tap("OK");
            // OK with nothing typed gives the invalid-name alert; the next OK closes the alert.
            Assert.Contains("New username is invalid!", phone.Screen());
            phone.Tap("OK");
            // The name is typed into the prompt, which is addressed by its prompt text.
            phone.Type("Enter your new username Stoic Reader");
            phone.Tap("OK");
            Assert.True(AppHarness.WaitFor(phone, () => UserModel.Instance.User.username == "Stoic Reader"));
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("UsernameLabel \"Stoic Reader\"")));
            // The new name is on the user model, on the label and in the account info from the
            // server.
            Assert.Equal("Stoic Reader", AppHarness.Done(phone, UserModel.Instance.GetAccountInfo(UserModel.Instance.UserId)).userMsg.username);
            phone.Quit();
        }

        [Fact]
        public void SettingsSwitchTheThemeAndHomeButtonsAndOpenLinks()
        {
            var phone = AppHarness.StartUnderTutorial();
            // The settings popup is pushed directly; the popup object is kept to compare its
            // background.
            AppHarness.Done(phone, PopupManager.PushModalAsync(new SettingsPopup()));
            var popup = PopupManager.FindOpenedPopup<SettingsPopup>();
            var light = popup.BackgroundColor;
            try
            {
                phone.Type("Picker Dark");
                Assert.Equal(ThemeManager.ThemeMode.Dark, ThemeManager.Instance.GetCurrentThemeMode());
                Assert.Equal(ThemeManager.Themes.Dark, ThemeManager.CurrentTheme());
                Assert.NotEqual(light, popup.BackgroundColor);
                phone.Type("Picker System");
                // System follows the device's requested theme, whichever that is.
                Assert.Equal(Application.Current.RequestedTheme == OSAppTheme.Dark ? ThemeManager.Themes.Dark : ThemeManager.Themes.Light, ThemeManager.CurrentTheme());
            }
            finally
            {
                // The theme is put back to System even on failure, so later tests do not start
                // dark.
                ThemeManager.Instance.SetThemeMode(ThemeManager.ThemeMode.System);
            }

            Assert.DoesNotContain("AddHabitHolder", phone.Screen());
            phone.Tap("toggleElement");
            Assert.True(HabitVisualSettings.Instance.ShowAddHabit);
            // The toggle turns on the add-habit button, and it appears on the screen under the
            // popup.
            Assert.Contains("AddHabitHolder", phone.Screen());

            phone.Tap("Privacy Policy");
            Assert.Equal(SettingsModel.Instance.DynamicSettings.privacyPoliceUrl, Browser.OpenedLinks.Last());
            phone.Tap("Share with a friend");
            Assert.Contains(SettingsModel.Instance.DynamicSettings.shareLink, Context.StartedActivities.Last().GetStringExtra(Intent.ExtraText));
            phone.Quit();
        }

        [Fact]
        public void ReminderSettingsShapeTheScheduleAndActivePlaylistsStayPremium()
        {
            var phone = AppHarness.StartUnderTutorial();
            AppHarness.Done(phone, RemindersPopup.Show());
            phone.Tap("btnIncrement");
            // One increment leaves two quote notifications.
            Assert.Equal(2, RemindersModel.Instance.NumOfNotifications);
            phone.Type("HabitProgressTimePicker 20:30");
            Assert.Equal(new TimeSpan(20, 30, 0), RemindersModel.Instance.HabitProgressTimeSpan);
            // The evening time is set on the model, and the schedule has a habit check line at
            // that time.
            Assert.Contains(Notifications(phone), l => l.Contains(" 20:30: How did your habits go today?"));
            // The quotes' window: an end time before the start is refused.
            phone.Type("TimePickerElement in End at 21:30");
            phone.Type("TimePickerElement in Start at 08:15");
            phone.Type("TimePickerElement in End at 07:00");
            // The window stays at 08:15 to 21:30, so the later end time of 07:00, which falls
            // before the start, was refused.
            Assert.Equal((new TimeSpan(8, 15, 0), new TimeSpan(21, 30, 0)), (RemindersModel.Instance.StartAt, RemindersModel.Instance.EndAt));

            phone.Tap("HabitProgressSwitch");
            Assert.False(RemindersModel.Instance.EnabledHabitProgressEvening);
            Assert.DoesNotContain("HabitProgressTimePicker", phone.Screen());
            // Turning the switch off hides the time picker and removes the scheduled evening
            // check.
            Assert.DoesNotContain(Notifications(phone), l => l.Contains("How did your habits go today?"));

            phone.Tap("Add Playlist");
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Marcus Aurelius")));
            // For a free user the tap goes through (Tap returns "tapped"), yet no playlist is
            // subscribed.
            Assert.StartsWith("tapped", phone.Tap("Marcus Aurelius"));
            Assert.Empty(LibraryModel.Instance.Library.SubscribedPlaylists);
            phone.Quit();
        }

        [Fact]
        public void SleepSchedulesHabitRemindersOnceAndTheirTapAndCompleteReachTheApp()
        {
            var phone = AppHarness.StartUnderTutorial();
            string tapped = null;
            NotificationTappedEventHandler onTapped = e => tapped = e.Data;
            // The handler records the data of a tapped notification; it is removed in finally so
            // later tests do not collect taps.
            LocalNotificationService.Current.NotificationTapped += onTapped;
            try
            {
                var habit = HabitModel.Instance.GetAllHabits().First(h => h.Reminders.Count > 0 && h.IsEveryDay);
                // The reminder's next time: today at its hour, or tomorrow if that has passed. For
                // a 07:00 reminder seen at 09:00, that gives tomorrow at 07:00.
                var at = DateTime.Today.AddHours(habit.Reminders[0].Hours).AddMinutes(habit.Reminders[0].Minutes);
                if (at <= DateTime.Now)
                    at = at.AddDays(1);
                var list = Notifications(phone);
                phone.Screen();
                // Calling Screen between two listings does not change the count, so the schedule
                // gains no duplicate entries.
                Assert.Equal(list.Count, Notifications(phone).Count);

                // FindIndex is 0-based and OpenNotification takes 1-based numbers, hence the +1. A
                // miss (-1) becomes 0 and fails the next assert.
                var n = list.FindIndex(l => l.Contains($". {at:yyyy-MM-dd HH:mm}: {habit.NameWithTrigger}:")) + 1;
                Assert.True(n > 0);
                Assert.Contains("NotificationType=2", list[n - 1]);
                phone.OpenNotification(n);
                // Opening the notification passes its data to the handler as a serialized string;
                // it names the habit's type and id.
                var data = LocalNotificationSchedulerData.Deserialize(tapped);
                Assert.Equal(NotificationType.UserHabit, data.NotificationType);
                Assert.Equal(habit.Id, data.HabitWrapper.Id);

                n = Notifications(phone).FindIndex(l => l.Contains($": {habit.NameWithTrigger}:")) + 1;
                // The Complete action reports "pressed Complete on" and the habit name before the
                // first colon. The habit's completion then reaches the model.
                Assert.Equal($"pressed Complete on {habit.NameWithTrigger}", phone.OpenNotification(n, "Complete").Split(':')[0]);
                Assert.True(AppHarness.WaitFor(phone, () => HabitModel.Instance.GetAllHabits().Single(h => h.Id == habit.Id).IsCompletedForToday()));
                // Complete also takes the notification away.
                Assert.DoesNotContain(Notifications(phone), l => l.Contains($"shown: {habit.NameWithTrigger}:"));

                // A daily habit with no active weekday (as the server may send it) schedules nothing, and ends.
                var noDays = habit.DeepClone();
                noDays.ReminderDays = 0;
                var requests = new List<NotificationRequest>();
                // Task.Run with a five-second limit fails the test rather than hanging if
                // scheduling a habit with no days never ends.
                Assert.True(Task.Run(() => noDays.ScheduleReminders(requests)).Wait(5000));
                Assert.Empty(requests);
            }
            finally
            {
                LocalNotificationService.Current.NotificationTapped -= onTapped;
            }
            phone.Quit();
        }

        [Fact]
        public void AnActivePlaylistGivesQuoteRemindersThatOpenTheirQuote()
        {
            var phone = AppHarness.StartUnderTutorial();
            CrossInAppBilling.RecordPurchase("premium.yearly");
            try
            {
                AppHarness.Done(phone, PopupManager.PushModalAsync(new SettingsPopup()));
                // Restore Purchase picks up the recorded purchase; ClearPurchases in the finally
                // block removes it again.
                phone.Tap("Restore Purchase");
                Assert.True(AppHarness.WaitFor(phone, () => UserModel.Instance.FeatureStatus.premium));
            }
            finally
            {
                CrossInAppBilling.ClearPurchases();
            }
            AppHarness.Done(phone, RemindersPopup.Show());
            phone.Tap("Add Playlist");
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Marcus Aurelius")));
            phone.Tap("Marcus Aurelius");
            // As a premium user the tap subscribes playlist 3.
            Assert.True(AppHarness.WaitFor(phone, () => LibraryModel.Instance.Library.SubscribedPlaylists.Any(p => p.Id == 3)));

            var list = Notifications(phone);
            // The trailing space keeps "NotificationType=1" from also matching longer type numbers
            // that start with 1.
            var n = list.FindIndex(l => l.Contains("NotificationType=1 ")) + 1;
            Assert.True(n > 0);
            // The id is the text between "quoteId=" and the next space; "quoteId=42 x" gives 42.
            var quoteId = long.Parse(list[n - 1].Split("quoteId=")[1].Split(' ')[0]);
            phone.OpenNotification(n);
            var quote = AppHarness.Done(phone, QuotesModel.Instance.GetFullQuote(quoteId));
            // Opening a quote notification shows a preview popup with that quote's text.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<QuotePreviewPopup>() != null && phone.Screen().Contains(quote.text)));
            phone.Quit();
        }

        [Fact]
        public void PlaylistAndQuoteLinksOpenTheirPopupsAndOtherLinksGoToTheBrowser()
        {
            var phone = AppHarness.StartUnderTutorial();
            var settings = SettingsModel.Instance.DynamicSettings;
            phone.OpenLink(settings.PlaylistShareUrl + ShareService.ConvertIdToHash(3));
            // A share link made from the playlist base URL and the hash of id 3 opens that
            // playlist in the app.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<PlaylistView>()?.Playlist?.Id == 3));
            phone.OpenLink(settings.QuoteShareUrl + ShareService.ConvertIdToHash(4));
            var quote = AppHarness.Done(phone, QuotesModel.Instance.GetFullQuote(4));
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<QuotePreviewPopup>() != null && phone.Screen().Contains(quote.text)));

            phone.OpenLink("https://quotes-app.example/share/challenge/ABCD");
            Assert.True(AppHarness.WaitFor(phone, () => Browser.OpenedLinks.LastOrDefault() == "https://quotes-app.example/share/challenge/ABCD"));
            phone.Quit();
        }
    }
}
