/*
 * Covers mood check-ins, journey milestones, the journal and the stats tab. It reaches views
 * through the MainPage's tabs and the Rg popup stack, whose topmost page is read with Top. Tap
 * fails only on the known refusal replies and reports the open popups. CheckIn goes through the
 * four-step mood popup and returns once exactly one entry has been added and every popup is
 * closed. Tests choose which tutorial steps StartAfterTutorial receives; the milestone test leaves
 * out ShowJourney and finishes it itself. The journal test swaps the shared feature constraints
 * and puts them back at its end.
 */
using System.Collections.Generic;
using System.Linq;
using Plugin.InAppBilling;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.Journal;
using QuoteTest.Components.Journey;
using QuoteTest.Components.Popups.Habits;
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.Popups.Journey;
using QuoteTest.Components.Popups.Moods;
using QuoteTest.Components.Popups.Navigation;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.ReflectPrinciplesApp.NavigationPages;
using QuoteTest.Components.Stats.Moods;
using QuoteTest.Components.Utilities.Charts.Microcharts.Forms;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Payments;
using QuoteTestDevice;
using Rg.Plugins.Popup.Services;
using Sharpnado.Presentation.Forms.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace QuoteTest.Tests
{
    /// <summary>
    /// Mood check-in, journey milestones, journal, stats.
    /// </summary>
    [Collection("app")]
    public class ProgressTests
    {
        /// <summary>
        /// The cast holds only once startup has reached the main page.
        /// </summary>
        static MainPage Main => (MainPage)Application.Current.MainPage;

        /// <summary>
        /// The last popup on the stack is the one on top; null when the stack is empty or the top
        /// popup is of another type.
        /// </summary>
        static T Top<T>() where T : class => PopupNavigation.Instance.PopupStack.LastOrDefault() as T;

        /// <summary>
        /// The content of the selected tab's lazy view, or null when it is not a T or has not been
        /// created yet.
        /// </summary>
        static T Shown<T>() where T : View => (Main.GetSelectedPage() as ILazyView)?.Content as T;

        /// <summary>
        /// The finger on the target; fails with the popups on screen when nothing took the tap.
        /// </summary>
        static void Tap(Phone phone, string target)
        {
            var result = phone.Tap(target);
            // Any reply that does not start with one of these refusals passes. The failure message
            // adds the type names of the open popups to show what blocked the touch.
            Assert.False(new[] { "not on screen", "a dialog is open", "disabled", "nothing takes" }.Any(result.StartsWith),
                result + "\n" + string.Join(",", PopupNavigation.Instance.PopupStack.Select(p => p.GetType().Name)));
        }

        /// <summary>
        /// "+" > Add Mood Entry, then the four steps.
        /// </summary>
        static void CheckIn(Phone phone, string face, string feeling, string activity, string note)
        {
            // The "+" button in the tab bar opens AddButtonNavigationPopup, which holds Add Mood
            // Entry.
            Tap(phone, "AddPrincipleButton");
            Assert.True(AppHarness.WaitFor(phone, () => Top<AddButtonNavigationPopup>() != null));
            Tap(phone, "Add Mood Entry");
            Assert.True(AppHarness.WaitFor(phone, () => Top<MoodCheckInPopup>() != null));
            Tap(phone, face);
            // Each half-second pause lets the popup move to its next step before that step's
            // options are tapped.
            phone.Wait(0.5);
            Tap(phone, feeling);
            Tap(phone, "Next");
            phone.Wait(0.5);
            Tap(phone, activity);
            Tap(phone, "Next");
            phone.Wait(0.5);
            // A null note leaves the last step empty.
            if (note != null)
                phone.Type("EditorFocus " + note);
            // Counted before Finish, so the wait checks for exactly one new entry.
            var count = MoodsModel.Instance.MoodEntries.Count;
            Tap(phone, "Finish");
            Assert.True(AppHarness.WaitFor(phone, () => MoodsModel.Instance.MoodEntries.Count == count + 1 && !PopupNavigation.Instance.PopupStack.Any()));
        }

        [Fact]
        public void MoodCheckInIsSavedEditedAndDeletedThroughTheJournal()
        {
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.StartAfterTutorial(data, TutorialStepType.CompleteHabit, TutorialStepType.ShowJourney);
            CheckIn(phone, "mood_4", "Happy", "Work", "Busy day");
            CheckIn(phone, "mood_2", "Tired", "Sport", null);
            // Of the two entries, only the first has rank 4; Single also fails if more than one
            // does.
            var good = MoodsModel.Instance.MoodEntries.Single(m => m.MoodRank == 4);
            Assert.Equal(new[] { "Happy" }, good.FeelingsValue);
            Assert.Equal(new[] { "Work" }, good.ActivityValues);
            Assert.Equal("Busy day", good.OpenEndComment);

            // Journal > "Bad" > More options > Edit opens the check-in on its empty note step.
            Tap(phone, "ProgressTab");
            Tap(phone, "Journal");
            phone.Wait(1);
            Tap(phone, "Bad");
            Assert.True(AppHarness.WaitFor(phone, () => Top<MoodEntryPreviewPopup>() != null));
            Tap(phone, "MoreOptionsIcon");
            Tap(phone, "EditOption");
            // Edit reopens the check-in popup, on its note step, where the new note is typed
            // directly.
            Assert.True(AppHarness.WaitFor(phone, () => Top<MoodCheckInPopup>() != null));
            phone.Wait(1);
            phone.Type("EditorFocus Long run");
            Tap(phone, "Finish");
            Assert.True(AppHarness.WaitFor(phone, () => Top<MoodEntryPreviewPopup>() != null));
            // The preview shows the edited note once the save has been applied.
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Long run")));
            Tap(phone, "CloseButton");

            // "Good" > More options > Delete > Yes removes it and closes its preview.
            Assert.True(AppHarness.WaitFor(phone, () => !PopupNavigation.Instance.PopupStack.Any()));
            Tap(phone, "Good");
            Tap(phone, "MoreOptionsIcon");
            Tap(phone, "DeleteIcon");
            Tap(phone, "Yes");
            Assert.True(AppHarness.WaitFor(phone, () => !PopupNavigation.Instance.PopupStack.Any()));
            // Deleting Good leaves only the rank 2 entry.
            Assert.Single(MoodsModel.Instance.MoodEntries);

            // The day's only entry can be edited but not deleted.
            Tap(phone, "Bad");
            Tap(phone, "MoreOptionsIcon");
            Assert.True(AppHarness.WaitFor(phone, () => Top<MoodEntryMoreOptionsPopup>() != null));
            // The edit option is still there, but the delete icon is not, for the day's only
            // entry.
            Assert.DoesNotContain("#DeleteIcon", phone.Screen());
            Assert.Contains("#EditOption", phone.Screen());
            phone.Quit();

            // The restart on the same folder shows the deletion and the edited note both
            // persisted.
            phone = AppHarness.Start(data);
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            var kept = MoodsModel.Instance.MoodEntries.Single();
            Assert.Equal(2, kept.MoodRank);
            Assert.Equal("Long run", kept.OpenEndComment);
            phone.Quit();
        }

        [Fact]
        public void MilestoneIsMarkedOnlyAfterTheJourneyIntroductionAndThenShown()
        {
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            // ShowJourney is left out here, so the journey introduction still has to come.
            var phone = AppHarness.StartAfterTutorial(data, TutorialStepType.CompleteHabit);
            var start = JourneyModel.Instance.CurrentMilestone;
            // "Start 1 habit" is the milestone current for a new user.
            Assert.Equal("Start 1 habit", start.Name);

            // Met but held back while the journey introduction is still to come.
            Main.HomeView.PrinciplesController.GetPrincipleRenderer(0).GetFirstHabitView().OnAddIconHolder();
            // Completing a habit raises the streak popup, which is closed before the stack is
            // checked.
            AppHarness.CloseStreakPopup(phone);
            Assert.False(start.IsCompleted);
            Assert.True(AppHarness.WaitFor(phone, () => !PopupNavigation.Instance.PopupStack.Any()));

            // The introduction's last screen finishes its step; the next habit event marks the milestone.
            TutorialModel.Instance.CompleteTutorialStep(TutorialStepType.ShowJourney);
            // A habit under the second principle raises a fresh habit event, now that the
            // introduction step is done.
            Main.HomeView.PrinciplesController.GetPrincipleRenderer(1).GetFirstHabitView().OnAddIconHolder();
            Assert.True(AppHarness.WaitFor(phone, () => PopupNavigation.Instance.PopupStack.OfType<MilestoneCompletedPopup>().Any()));
            Assert.True(start.IsCompleted);
            // The milestone popup carries the milestone's message.
            Assert.Contains("Your first habit is on its way.", phone.Screen());
            Tap(phone, "Continue");

            // Progress opens on "Your System" in the first two days; the journal lists the milestone.
            Assert.True(AppHarness.WaitFor(phone, () => !PopupNavigation.Instance.PopupStack.Any()));
            Tap(phone, "ProgressTab");
            // The progress view's selected tab holds the journey view.
            var journey = Shown<ProgressView>().GetSelectedPage() as ILazyView;
            Assert.IsType<JourneyView>(journey.Content);
            // After the first milestone, the current one moves on to the 3-day streak.
            Assert.Equal("Reach a 3 day streak", JourneyModel.Instance.CurrentMilestone.Name);
            Tap(phone, "Journal");
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Milestone Completed")));
            phone.Quit();
        }

        [Fact]
        public void LockedJournalOffersAHabitAndOpensWhenOneIsCreated()
        {
            var phone = AppHarness.StartAfterTutorial(null, TutorialStepType.CompleteHabit, TutorialStepType.ShowJourney);
            // The remote config asks one habit more than the user has for the journal.
            var needed = HabitModel.Instance.NumOfHabits + 1;
            var features = AppMechanics.Instance.featureInfos;
            var constraints = features.FeatureConstraintByHabits;
            // The shared constraint list is replaced with one Journal rule; the original is kept
            // in constraints and restored at the end.
            features.FeatureConstraintByHabits = new List<HabitConstraints> { new HabitConstraints { FeatureId = FeatureId.Journal, NumOfHabits = needed } };

            Tap(phone, "ProgressTab");
            Tap(phone, "Journal");
            // The journal tab's content is created lazily, so it is read through ILazyView after
            // the tab is tapped.
            var tab = (JournalTabView)((ILazyView)Shown<ProgressView>().GetSelectedPage()).Content;
            var locked = (ContentView)tab.FindByName("LockedView");
            var journal = (ContentView)tab.FindByName("JournalView");
            Assert.True(locked.IsVisible && !journal.IsVisible);
            // The locked text shows the required count; with needed at 4 it reads "Create 4 habits
            // and unlock Journal".
            Assert.Contains($"Create {needed} habits and unlock Journal", phone.Screen());

            Tap(phone, "Add habit");
            Assert.True(AppHarness.WaitFor(phone, () => Top<ChoseHabitCreationTypePopup>() != null));
            Tap(phone, "Custom Habit");
            // The new habit is created under the "Be grateful" principle and named "Stretch".
            Tap(phone, "PrincipleFrame");
            Tap(phone, "Be grateful");
            phone.Type("HabitName Stretch");
            Tap(phone, "BtnCreate");
            Assert.True(AppHarness.WaitFor(phone, () => journal.IsVisible && !locked.IsVisible));
            // Unlocking also creates the journal's own view inside JournalView.
            Assert.IsType<JournalView>(((ILazyView)journal).Content);
            features.FeatureConstraintByHabits = constraints;
            phone.Quit();
        }

        [Fact]
        public void StatsTabShowsMoodCountsAndALockedChartLeadsToPremium()
        {
            var phone = AppHarness.StartAfterTutorial(null, TutorialStepType.CompleteHabit, TutorialStepType.ShowJourney);
            // Two check-ins, rank 4 and rank 2, give an overall average of 3.
            CheckIn(phone, "mood_4", "Happy", "Work", null);
            CheckIn(phone, "mood_2", "Tired", "Sport", null);
            var renderer = Main.HomeView.PrinciplesController.GetPrincipleRenderer(0);
            // The core value of the first principle is read before its habit is completed, to
            // match against the chart labels later.
            var value = ((PrinciplesForDayInfo)renderer.BindingContext).Principle.MasterCoreValue;
            renderer.GetFirstHabitView().OnAddIconHolder();
            AppHarness.CloseStreakPopup(phone);

            // Five tab items for four views: the "+" between them has no view of its own.
            Tap(phone, "LifeChartTabIcon");
            // Each tab shows its own view type.
            Assert.NotNull(Shown<LifePrinciplesView>());
            Tap(phone, "StatsTabIcon");
            var stats = Shown<StatsView>();
            Assert.NotNull(stats);

            Tap(phone, "Moods Timeline");
            // The screen is captured inside the wait, so a failure message shows the last dump
            // seen.
            var screen = "";
            Assert.True(AppHarness.WaitFor(phone, () => (screen = phone.Screen()).Contains("#OverallAvgLabel \"3\"")), screen);
            // One counter per mood rank; ranks 2 and 4 have one entry each. The row is symmetric,
            // so it holds whichever end the ranks start from.
            Assert.Equal(new[] { "0", "1", "0", "1", "0" }, screen.Split('\n').Where(l => l.Contains("#MoodCounterLabel")).Select(l => l.Split('"')[1]));

            // Unpaid: the weekly mood chart is locked and leads to premium; once bought it is drawn.
            var moodChart = (MoodsAvgChartView)stats.FindByName("MoodsAvgChartView");
            Tap(phone, "Discover your average mood");
            Assert.True(AppHarness.WaitFor(phone, () => Top<PaymentConversionPopup>() != null));
            // The product recorded is the payment model's favourite option, the one Complete
            // purchase buys.
            CrossInAppBilling.RecordPurchase(PaymentModel.Instance.GetFavouriteOption().Id);
            Tap(phone, "SUBSCRIBE");
            Tap(phone, "COMPLETE PURCHASE");
            Assert.True(AppHarness.WaitFor(phone, () => UserModel.Instance.FeatureStatus.premium));
            CrossInAppBilling.ClearPurchases();
            // Once the user is premium, the locked overlay hides and the chart gets its data.
            Assert.True(AppHarness.WaitFor(phone, () => !((View)moodChart.FindByName("LockedChartView")).IsVisible));
            Assert.NotNull(((ChartView)moodChart.FindByName("ChartView")).Chart);
            // This closes the last purchase popup so the stack is empty before the charts are
            // opened.
            Tap(phone, "Ok, lets go!");
            Assert.True(AppHarness.WaitFor(phone, () => !PopupNavigation.Instance.PopupStack.Any()));

            // Every chart opens and draws.
            var errors = MainLoop.Errors.Count;
            foreach (var chart in new[] { "Top Core Values Lived", "Discipline Progress", "Core Values Timeline", "Average Mood per Core Value when practiced", "Mood Rank when Core Value is not practiced" })
                Tap(phone, chart);
            // The habit done today counts for its principle's value, and today's mood average (3) with it.
            Assert.True(AppHarness.WaitFor(phone, () => (screen = phone.Screen()).Split('\n').Count(l => l.Contains($"#CoreValueLabel \"{value}\"")) == 2
                && screen.Contains("#ValueLabel \"3\"")), screen);
            // No chart added an error to the main loop while opening and drawing.
            Assert.Equal(errors, MainLoop.Errors.Count);
            phone.Quit();
        }
    }
}
