using QuoteTest.Components.Habits;
using QuoteTest.Components.Popups.Habits;
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.Popups.Habits.LevelUp;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.ReflectPrinciplesApp.NavigationPages;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities.CustomEffects;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTestDevice;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace QuoteTest.Tests
{
    /// <summary>
    /// First-session tutorial, home screen, create a habit, check a habit off, manage a habit.
    /// </summary>
    [Collection("app")]
    public class HabitTests
    {
        [Fact]
        public void TutorialLeadsToTheFirstCheckOffRefusesAnEarlyTapAndIsNotShownAgain()
        {
            // The folder is kept so that the second start below reads what this first start saved.
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.StartRegistered(data);
            Assert.True(AppHarness.WaitFor(phone, () => Top() is TutorialOverlay));
            // Each tap on the tutorial's message moves it one step; each string is text the next
            // step must put on screen.
            foreach (var next in new[] { "and this is your Habit", "By Building Habits", "TAP on +1" })
            {
                phone.Tap("LblMessage");
                Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains(next)));
            }
            // The first habit of the first principle, which the tutorial's +1 prompt is about.
            var habit = Home().PrinciplesController.GetPrincipleRenderer(0).GetFirstHabitView().GetMyHabit;

            // A tap on +1 within five seconds of the prompt does not count.
            phone.Tap("IncreaseHabitLabel");
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Don't cheat")));
            Assert.Equal(0, habit.CurrentScore);

            // Waiting 5.5 seconds takes the next tap past the five-second window, so this time it
            // counts: the score goes from 0 to 1 and the CompleteHabit step is recorded.
            phone.Wait(5.5);
            phone.Tap("IncreaseHabitLabel");
            Assert.True(AppHarness.WaitFor(phone, () => Top() is CompletedHabitStreakPopup));
            Assert.Equal(1, habit.CurrentScore);
            Assert.True(TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit));
            phone.Wait(1);
            phone.Quit();

            phone = AppHarness.Start(data);
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            // Two seconds give a tutorial popup time to appear; none must be on the stack, and the
            // page must still take input.
            phone.Wait(2);
            Assert.Null(Top());
            Assert.True(Application.Current.MainPage.IsEnabled);
            phone.Quit();
        }

        [Fact]
        public void HomeShowsTheChosenDayAndGoesBackToToday()
        {
            // No steps are named, so every tutorial step counts as done and no tutorial popup
            // stands in the way.
            var phone = AppHarness.StartAfterTutorial();
            var timeline = Home().TimelineController;
            var readPages = ViewOf("Read 5 pages");
            // On today the label counts against the daily target: "0 of 1 times today".
            Assert.Equal("0 of 1 times today", readPages.FindByName<Label>("ScoreLabel").Text);

            // Taps tomorrow's day number on the timeline.
            phone.Tap(DateTime.Today.AddDays(1).Day.ToString());
            Assert.Equal(DateTime.Today.AddDays(1), timeline.SelectedDate);
            readPages = ViewOf("Read 5 pages");
            // On a future day the label shows only a total, and the +1 holder is hidden.
            Assert.Equal("0 times done", readPages.FindByName<Label>("ScoreLabel").Text);
            Assert.False(readPages.FindByName<Grid>("AddIconHolder").IsVisible);

            // Both the selected date and the label must come back to today.
            phone.Tap("Back to today");
            Assert.Equal(DateTime.Today, timeline.SelectedDate);
            Assert.Equal("0 of 1 times today", ViewOf("Read 5 pages").FindByName<Label>("ScoreLabel").Text);
            phone.Quit();
        }

        [Fact]
        public void CreateHabitRefusesAnEmptyNameSavesFrequencyReminderAndPrincipleAndStopsAtTheFreeLimit()
        {
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.StartAfterTutorial(data);
            // The habit count before creating, so that a refused create can be shown to have added
            // nothing.
            var count = HabitModel.Instance.GetAllHabits().Count;
            phone.Tap("AddPrincipleButton");
            phone.Tap("Add Habit");
            phone.Tap("Custom Habit");
            Assert.True(AppHarness.WaitFor(phone, () => Top() is CreateCustomHabitPopup));

            // A create with no name typed: after 1.5 seconds the popup is still on top and the
            // count has not changed.
            phone.Tap("BtnCreate");
            phone.Wait(1.5);
            Assert.IsType<CreateCustomHabitPopup>(Top());
            Assert.Equal(count, HabitModel.Instance.GetAllHabits().Count);

            phone.Tap("PrincipleFrame");
            phone.Tap("Never stop learning");
            phone.Type("HabitName Stretch for 5 minutes");
            // Weekly, then two taps on +: the label below reads 3 times a week, and after the
            // restart the habit reads FrequencyUnit 2 and FrequencyNumber 3.
            phone.Tap("FrequencyHolder");
            phone.Tap("Weekly");
            phone.Tap("IconPlus");
            phone.Tap("IconPlus");
            phone.Tap("BtnApply");
            phone.Tap("ReminderHolder");
            phone.Tap("ReminderSwitch");
            phone.Tap("AddReminderButton");
            // Saved as Hours 7 and Minutes 30, as read back after the restart.
            phone.Type("ReminderPicker 07:30");
            phone.Tap("Apply");
            phone.Tap("BtnCreate");
            // The create has closed every popup, so the new habit is on the home screen.
            Assert.True(AppHarness.WaitFor(phone, () => Top() == null));
            Assert.Equal("0 of 3 times this week", ViewOf("Stretch for 5 minutes").FindByName<Label>("ScoreLabel").Text);

            // That was the fifth habit, the most a free user may have.
            phone.Tap("AddPrincipleButton");
            phone.Tap("Add Habit");
            // At the limit, Add Habit opens the payment popup in place of the chooser of creation
            // type.
            Assert.True(AppHarness.WaitFor(phone, () => Top() is PaymentConversionPopup));
            // The chooser must be nowhere on the stack, not just below the payment popup.
            Assert.DoesNotContain(PopupNavigation.Instance.PopupStack, p => p is ChoseHabitCreationTypePopup);
            phone.Quit();

            // Starts again on the same folder: the principle, frequency and reminder must have
            // been saved.
            phone = AppHarness.Start(data);
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            var habit = HabitModel.Instance.GetAllHabits().Single(h => h.Name == "Stretch for 5 minutes");
            Assert.Equal("Never stop learning", habit.MyPrinciple.Title);
            Assert.Equal((2, 3), (habit.FrequencyUnit, habit.FrequencyNumber));
            Assert.Equal((7, 30), (habit.Reminders.Single().Hours, habit.Reminders.Single().Minutes));
            phone.Quit();
        }

        [Fact]
        public void CheckOffRaisesTheStreakThenTheLevelAndAPastDayWithoutPremiumOffersPremium()
        {
            var phone = AppHarness.StartAfterTutorial();
            var view = ViewOf("Read 5 pages");
            // Drives the long press through the habit's effect directly: start, hold 0.6 seconds,
            // end.
            var longPress = view.FindByName<Grid>("ClickableHabitView").Effects.OfType<LongPressedEffect>().Single();
            longPress.SendLongPressStart();
            phone.Wait(0.6);
            longPress.SendLongPressEnd();
            Assert.True(AppHarness.WaitFor(phone, () => Top() is CompletedHabitStreakPopup));
            // The first check-off of the day gives a score of 1 and a streak of 1.
            Assert.Equal((1, 1), (view.GetMyHabit.CurrentScore, view.GetMyHabit.CurrentStreak));
            Assert.Equal("1 of 1 times today", view.FindByName<Label>("ScoreLabel").Text);
            AppHarness.CloseStreakPopup(phone);

            // A habit made three days ago, checked off for yesterday.
            var walk = HabitModel.Instance.GetAllHabits().Single(h => h.Name == "Walk 20 minutes");
            // Dated three days back, so yesterday falls after the habit's creation and can be
            // selected for it.
            walk.Created = DateTime.Today.AddDays(-3);
            // Sets the day on the controller directly, without a tap on the timeline.
            Home().TimelineController.SelectedDate = DateTime.Today.AddDays(-1);
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("0 times done")));
            phone.Tap("AddIconHolder in Walk 20 minutes");
            AppHarness.Opened<PaymentConversionPopup>(phone);
            // Without premium the past day is refused: the tap opens the payment popup and leaves
            // no check-in and a total of 0.
            Assert.Equal((0, 0), (walk.TotalCheckins, walk.Checkins.Count));
            phone.Back();
            phone.Tap("Back to today");

            // A weekly habit, three times a week: the third check-off reaches level 2.
            CreateHabit(phone, new HabitWrapper { Name = "Stretch", FrequencyUnit = 2, FrequencyNumber = 3 });
            for (var i = 0; i < 3; i++)
                phone.Tap("AddIconHolder in Stretch");
            var stretch = ViewOf("Stretch").GetMyHabit;
            // The level-up popup is looked for anywhere on the stack, not only on top.
            Assert.True(AppHarness.WaitFor(phone, () => PopupNavigation.Instance.PopupStack.Any(p => p is HabitLevelUpPopup)));
            // Three check-offs give a streak of 3 and level 2.
            Assert.Equal((3, 2), (stretch.CurrentStreak, stretch.Level));
            phone.Quit();
        }

        [Fact]
        public void HoldingAHabitChecksItOffAndAnEarlyReleaseDoesNot()
        {
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.StartAfterTutorial(data);
            var view = ViewOf("Read 5 pages");
            // A hold of 0.2 seconds is reported as a press but is too short: after a second the
            // score is still 0 and no popup is open.
            Assert.StartsWith("pressed", phone.Press("Read 5 pages 0.2"));
            phone.Wait(1);
            Assert.Equal(0, view.GetMyHabit.CurrentScore);
            Assert.Null(Top());

            // A hold of 1.5 seconds checks the habit off and brings up the streak popup.
            phone.Press("Read 5 pages 1.5");
            Assert.True(AppHarness.WaitFor(phone, () => Top() is CompletedHabitStreakPopup));
            Assert.Equal("1 of 1 times today", view.FindByName<Label>("ScoreLabel").Text);
            AppHarness.CloseStreakPopup(phone);
            phone.Quit();

            // The check-off must survive a restart on the same folder.
            phone = AppHarness.Start(data);
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            Assert.Equal(1, HabitModel.Instance.GetAllHabits().Single(h => h.Name == "Read 5 pages").CurrentScore);
            phone.Quit();
        }

        [Fact]
        public void ManageHabitEditsItKeepsNotesAndDeletesIt()
        {
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.StartAfterTutorial(data);
            phone.Tap("Read 5 pages");
            Assert.True(AppHarness.WaitFor(phone, () => Top() is HabitPreviewPopup));
            phone.Tap("MoreOptionsIcon");
            phone.Tap("Edit");
            phone.Type("HabitName Read 10 pages");
            phone.Tap("BtnCreate");
            // Saving the edit goes back to the habit's preview, not to the home screen.
            Assert.True(AppHarness.WaitFor(phone, () => Top() is HabitPreviewPopup));

            phone.Tap("Notes");
            foreach (var text in new[] { "Slow chapter", "Good chapter" })
            {
                phone.Tap("BtnAddNote");
                phone.Type("NoteEditor " + text);
                phone.Tap("BtnSubmit");
                // Half a second between notes, before the next note is added.
                phone.Wait(0.5);
            }
            // Edits one note and deletes the other, so that after the restart the renamed habit
            // holds exactly one note, "Great chapter".
            phone.Tap("EditIcon in Good chapter");
            phone.Type("NoteEditor Great chapter");
            phone.Tap("BtnSubmit");
            phone.Tap("DeleteIcon in Slow chapter");
            phone.Tap("Yes");
            // The screen must show the edited text and no longer show the deleted note.
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen() is var screen && screen.Contains("Great chapter") && !screen.Contains("Slow chapter")));
            phone.Back();

            phone.Tap("Walk 20 minutes");
            phone.Tap("MoreOptionsIcon");
            phone.Tap("Delete");
            phone.Tap("Yes");
            // Deleting the habit closes every popup and removes it from the model.
            Assert.True(AppHarness.WaitFor(phone, () => Top() == null));
            Assert.DoesNotContain(HabitModel.Instance.GetAllHabits(), h => h.Name == "Walk 20 minutes");
            phone.Quit();

            // After the restart the deleted habit stays gone and the renamed habit keeps its new
            // name and note.
            phone = AppHarness.Start(data);
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            var habits = HabitModel.Instance.GetAllHabits();
            Assert.DoesNotContain(habits, h => h.Name == "Walk 20 minutes");
            Assert.Equal("Great chapter", habits.Single(h => h.Name == "Read 10 pages").Notes.Single().Description);
            phone.Quit();
        }

        /// <summary>
        /// Adds a habit under "Never stop learning" through HabitModel, waits for the task, then
        /// gives the screen half a second to show it; First throws when there is no such principle.
        /// </summary>
        static void CreateHabit(Phone phone, HabitWrapper habit)
        {
            var principle = PrinciplesModel.Instance.GetAllPrinciples().First(p => p.Title == "Never stop learning");
            AppHarness.Done(phone, HabitModel.Instance.CreateHabit(principle, habit));
            phone.Wait(0.5);
        }

        /// <summary>
        /// Throws InvalidCastException when the main page is not MainPage.
        /// </summary>
        static HomeView Home() => ((MainPage)Application.Current.MainPage).HomeView;

        /// <summary>
        /// The topmost popup, or null when none is open.
        /// </summary>
        static Rg.Plugins.Popup.Pages.PopupPage Top() => PopupNavigation.Instance.PopupStack.LastOrDefault();

        /// <summary>
        /// The first HabitView of the main page's tree whose habit has that name; views with no
        /// habit are skipped, and First throws when none matches.
        /// </summary>
        static HabitView ViewOf(string name) => AppHarness.All<HabitView>(Application.Current.MainPage).First(v => v.GetMyHabit?.Name == name);
    }
}
