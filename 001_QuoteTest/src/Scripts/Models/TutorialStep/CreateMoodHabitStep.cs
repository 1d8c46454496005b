/*
 * Runs the tutorial step that has the user add a mood habit. It waits until the main page is shown
 * and the mood principle step is complete, and it finishes at once if the mood principle already
 * has a mood habit. Otherwise it locks the page and shows a tooltip on the first principle card.
 * Dismissing that tooltip leads to a highlight on the card's add-habit area. Tapping it stores the
 * renderer and principle in fields, shows the first-habit intro, and then opens the habit creation
 * popup with a clone of the tutorial's mood habit. Creating the habit completes the step.
 */
using System.Threading.Tasks;
using QuoteTest.Components.Habits;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.HomePage;
using QuoteTest.Components.Popups.Ftue;
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    public class CreateMoodHabitStep : BaseTutorialStep
    {
        /// <summary>
        /// Set when the add-habit area is tapped, together with targetPrinciple.
        /// </summary>
        private PrincipleHomeScreenRenderer targetRenderer;

        /// <summary>
        /// The principle the new habit is attached to. It is stored in a field because the intro
        /// callback takes no arguments. It stays null if the renderer's BindingContext was not a
        /// PrinciplesForDayInfo.
        /// </summary>
        private PrincipleWrapper targetPrinciple;

        public CreateMoodHabitStep() : base(TutorialStepType.CreateMoodHabit)
        {
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it. Each stage is chained through
        /// callbacks rather than returned tasks.
        /// </summary>
        protected override async void TutorialBodyAsync()
        {
            // Orders this step after CreateMoodPrinciple. The principle it needs exists only once
            // that step has completed.
            await WaitUntilTrue(new TaskUtil.TaskCondition(
                () => Application.Current.MainPage is MainPage &&
                      TutorialModel.Instance.IsCompleted(TutorialStepType.CreateMoodPrinciple)), 100);

            // The check runs only after the main page appears, because the principle data may not
            // be loaded earlier; a user who already has a mood habit never sees the overlay.
            PrincipleWrapper moodPrinciples = PrinciplesModel.Instance.MoodPrincipleWrapper;

            // With no mood principle at all, the step skips the check and goes on to show the
            // overlay.
            if (moodPrinciples != null)
            {
                foreach (HabitWrapper habit in moodPrinciples.Habits)
                {
                    // A single mood habit is enough to treat the step as done.
                    if (habit.IsMoodHabit)
                    {
                        Complete();
                        return;
                    }
                }
            }

            // The page is checked again, because it may have been replaced while the step was
            // waiting.
            if (Application.Current.MainPage is MainPage mainPage)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    AnalyticsTracker.SendEvent("CompleteHabitTutorialStarted");
                    // The page is disabled so that only the overlay responds to taps. The
                    // null-renderer branch below undoes this.
                    mainPage.IsEnabled = false;
                    mainPage.HideNavigation();
                    PrincipleHomeScreenRenderer principleRenderer =
                        mainPage.HomeView.PrinciplesController.GetPrincipleRenderer(0);
                    // Without a renderer, the page is restored and the method returns without
                    // calling Complete, so the step is not marked done.
                    if (principleRenderer == null)
                    {
                        mainPage.IsEnabled = true;
                        mainPage.ShowNavigation();
                        return;
                    }

                    mainPage.HomeView.PrinciplesController.PrincipleHomeButton.IsVisible = false;
                    // Adds 8 units of vertical padding to the add-habit button before it is
                    // measured later for the highlight.
                    principleRenderer.AddHabitButton.Padding = new Thickness(0, 8, 0, 8);
                    // The scroll is not awaited. The fixed 400 ms delay that follows gives it time
                    // to finish before the tooltip is anchored.
                    mainPage.HomeView.MainScroll.ScrollToAsync(principleRenderer, ScrollToPosition.MakeVisible, true);
                    await Task.Delay(400);
                    // The last argument is the continuation. It runs ShowTooltipForAddHabit on the
                    // same renderer.
                    await TooltipPopup.ShowTooltip(new TooltipData(
                        principleRenderer, TooltipPosition.Top, "Each Principle can have multiple Habits",
                        "Congratulations on creating your first Principle!", true), false, true,
                        () => { ShowTooltipForAddHabit(principleRenderer); });
                });
            }
        }

        private async void ShowTooltipForAddHabit(PrincipleHomeScreenRenderer principleHomeScreenRenderer)
        {
            AnalyticsTracker.SendEvent("CompleteShowThisIsYourPrinciple");
            await Task.Delay(100);

            Grid view = principleHomeScreenRenderer.AddHabitHolder;

            PrincipleWrapper principleWrapper = null;
            if (principleHomeScreenRenderer.BindingContext is PrinciplesForDayInfo principlesForDayInfo)
            {
                principleWrapper = principlesForDayInfo.Principle;
            }

            // The margin is zero, so the rectangle equals the frame. For example, a frame of (10,
            // 200, 300, 40) stays (10, 200, 300, 40), and changing the margin pads every side.
            Rectangle screenFrame = view.GetScreenFrame();
            Thickness rectangleMargin = new Thickness(0);
            screenFrame = new Rectangle(
                screenFrame.X - rectangleMargin.Left, screenFrame.Y - rectangleMargin.Top,
                screenFrame.Width + rectangleMargin.Left + rectangleMargin.Right,
                screenFrame.Height + rectangleMargin.Top + rectangleMargin.Bottom);

            TooltipData tooltipControl = new TooltipData(
                view,
                TooltipPosition.Bottom,
                "Tap to create your first Habit", null, true);
            // The correction is -5 everywhere except on iOS tablets. For example, a corner radius
            // of 20 becomes 15 on phones and stays 20 on an iPad.
            var possibleCorrection = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet
                ? 0
                : -5;
            // Only the third and fourth fields of the final Thickness get the corrected corner
            // radius. The first two are zero.
            await TutorialOverlay.ShowHighlight(
                screenFrame, tooltipControl, () => { OnAddHabitClicked(principleHomeScreenRenderer, principleWrapper); },
                true,
                true, true, true, false,
                new Thickness(0, 0,
                    principleHomeScreenRenderer.MainFrameCornerRadius + possibleCorrection,
                    principleHomeScreenRenderer.MainFrameCornerRadius + possibleCorrection));

            await Task.Delay(500);
        }

        /// <summary>
        /// Saves its arguments in fields because FirstHabitIntro's completion callback cannot carry
        /// them.
        /// </summary>
        private async void OnAddHabitClicked(PrincipleHomeScreenRenderer principleHomeScreenRenderer,
            PrincipleWrapper principleWrapper)
        {
            targetRenderer = principleHomeScreenRenderer;
            targetPrinciple = principleWrapper;
            await FirstHabitIntro.Show(OnCompletedIntro);
        }

        private async void OnCompletedIntro()
        {
            // Works on the result of DeepClone rather than the settings object, then attaches it
            // to the principle chosen earlier.
            var habitWrapper = AppMechanics.Instance.tutorialSettings.moodHabit.DeepClone();
            habitWrapper.MyPrinciple = targetPrinciple;

            await CreateCustomHabitPopup.Show(habitWrapper, OnCreatedHabit);
        }

        /// <summary>
        /// The created habit is ignored. Any successful creation completes the step.
        /// </summary>
        private void OnCreatedHabit(HabitWrapper habitWrapper)
        {
            Complete();
        }
    }
}
