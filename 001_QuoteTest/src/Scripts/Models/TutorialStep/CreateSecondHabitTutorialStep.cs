/*
 * Holds two step classes for the same CreateSecondHabit step type. The first waits for the
 * complete-habit step and a screen with no popups, turns off milestone events, and starts creating
 * or picking a non-mood principle as a task. It then shows the second-habit intro and a payment
 * popup, and waits for popups to close. After awaiting the principle, it highlights the second
 * principle card and then its add-habit area. The creation popup opens with a cloned example
 * habit, and creating the habit completes the step after 400 ms. The second class instead waits
 * for the journey step, silences milestone events, and shows the complete-FTUE popup. On the next
 * milestone it shows the milestone popup, advances the journey, completes, and points at the home
 * tab.
 */
using System.Threading.Tasks;
using QuoteTest.Components.Habits;
using QuoteTest.Components.HomePage;
using QuoteTest.Components.Journey;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Ftue;
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.Popups.Journey;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.ReflectPrinciplesApp.NavigationPages;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    public class CreateSecondHabitTutorialStep : BaseTutorialStep
    {
        /// <summary>
        /// Stored as a task so that creation can start before the intro and be awaited after it. It
        /// holds either the create request or an already-finished task wrapping an existing
        /// principle.
        /// </summary>
        private Task<PrincipleWrapper> creationPrinciple;
        
        public CreateSecondHabitTutorialStep() : base(TutorialStepType.CreateSecondHabit)
        {
        }

        protected override async void TutorialBodyAsync()
        {
            // Also waits until no popup is open, so the intro does not stack on another popup.
            await WaitUntilTrue(new TaskUtil.TaskCondition(
                () => Application.Current.MainPage is MainPage &&
                      TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit)
                      && !PopupManager.HasOpenedPopups), 100);
            
            if (IsDisposed)
            {
                return;
            }

            await Task.Delay(400);

            if (Application.Current.MainPage is MainPage mainPage)
            {
                // Milestone events are turned off here, and this class does not turn them back on.
                mainPage.IgnoreMilestoneEvents = true;
                // Runs synchronously up to the create call. Its outcome is only awaited in
                // OnCompletedIntro, after the intro and payment popups.
                CreatePrinciple();

                await SecondHabitIntro.Show(OnCompletedIntro);
            }
        }

        private void CreatePrinciple()
        {
            // With zero or one principle in the life list, a second principle is created from the
            // tutorial settings. With three, for example, the first non-mood principle returned by
            // GetAllPrinciples is reused instead.
            if (PrinciplesModel.Instance.LifePrinciples.Principles.Count <= 1)
            {
                CreatePrincipleRequest request = new CreatePrincipleRequest();
                PrincipleMsg principleMsg = AppMechanics.Instance.tutorialSettings.secondPrinciple;
                request.title = principleMsg.title;
                request.coreValue = principleMsg.coreValue;
                request.principleListId = PrinciplesModel.Instance.LifePrinciples.Id;
                // Keeps the task rather than awaiting it, so the intro can show while the request
                // runs.
                creationPrinciple = PrinciplesModel.Instance.CreatePrinciple(
                    PrinciplesModel.Instance.LifePrinciples, request);
            }
            else
            {
                foreach (PrincipleWrapper principle in PrinciplesModel.Instance.GetAllPrinciples())
                {
                    if (!principle.IsMoodPrinciple)
                    {
                        creationPrinciple = Task.FromResult(principle);
                        return;
                    }
                }
            }
        }

        private async void OnCompletedIntro()
        {
            await Task.Delay(400);

            // The trial-priority payment offer sits between the intro and the tooltips.
            await PaymentConversionPopup.ShowWithTrialPriority(GoPremiumReason.FtueOffer);

            await Task.Delay(100);

            // Waits for the payment popup and any others to close before highlighting anything.
            await WaitUntilTrue(new TaskUtil.TaskCondition(
                () => Application.Current.MainPage is MainPage
                      && !PopupManager.HasOpenedPopups), 100);


            // Makes sure the principle exists before looking for its card. A failed creation task
            // throws here.
            await creationPrinciple;
            if (Application.Current.MainPage is MainPage mainPage)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    AnalyticsTracker.SendEvent("CreateSecondHabitTooltip1");
                    mainPage.IsEnabled = false;
                    await Task.Delay(400);
                    PrincipleHomeScreenRenderer principleRenderer =
                        mainPage.HomeView.PrinciplesController.GetPrincipleRenderer(1);
                    if (principleRenderer == null)
                    {
                        mainPage.IsEnabled = true;
                        mainPage.ShowNavigation();
                        return;
                    }

                    // Awaited and not animated, so the screen frame read next is taken at the
                    // final scroll position.
                    await mainPage.HomeView.MainScroll.ScrollToAsync(principleRenderer, ScrollToPosition.MakeVisible, false);

                    var screenFrame = principleRenderer.GetScreenFrame();
                    // Same correction as elsewhere: -5 on everything except iOS tablets, so a
                    // radius of 20 becomes 15 on phones.
                    var possibleCorrection = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet
                        ? 0
                        : -5;
                    TooltipData tooltipData = new TooltipData(principleRenderer,
                        TooltipPosition.Top,
                        "We've added another Principle to your collection, we hope you have nothing against Living a healthy life!",
                        null, true);
                    await TutorialOverlay.ShowHighlight(screenFrame, tooltipData,
                        () =>
                        {
                            OnFirstTooltipShown(principleRenderer);
                        }, true, true,
                        true, true, false,
                        new Thickness(principleRenderer.MainFrameCornerRadius + possibleCorrection,
                            principleRenderer.MainFrameCornerRadius + possibleCorrection,
                            principleRenderer.MainFrameCornerRadius + possibleCorrection,
                            principleRenderer.MainFrameCornerRadius + possibleCorrection));
                });
            }
        }

        private async void OnFirstTooltipShown(PrincipleHomeScreenRenderer principleHomeScreenRenderer)
        {
            AnalyticsTracker.SendEvent("CompleteShowThisIsYourPrinciple");
            await Task.Delay(100);

            Grid view = principleHomeScreenRenderer.AddHabitHolder;
            Rectangle screenFrame = view.GetScreenFrame();
            Thickness rectangleMargin = new Thickness(0);
            screenFrame = new Rectangle(
                screenFrame.X - rectangleMargin.Left, screenFrame.Y - rectangleMargin.Top,
                screenFrame.Width + rectangleMargin.Left + rectangleMargin.Right,
                screenFrame.Height + rectangleMargin.Top + rectangleMargin.Bottom);

            TooltipData tooltipControl = new TooltipData(
                view,
                TooltipPosition.Bottom,
                "Let's add another Habit", null, true);
            var possibleCorrection = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet
                ? 0
                : -5;
            await TutorialOverlay.ShowHighlight(
                screenFrame, tooltipControl,
                () => { OnAddHabitClicked(creationPrinciple.Result); }, true,
                true, true, true, false,
                new Thickness(0, 0,
                    principleHomeScreenRenderer.MainFrameCornerRadius + possibleCorrection,
                    principleHomeScreenRenderer.MainFrameCornerRadius + possibleCorrection));

            await Task.Delay(500);
        }

        /// <summary>
        /// Waits 400 ms after the habit is created before completing the step.
        /// </summary>
        private async void OnCreatedHabit(HabitWrapper habitWrapper)
        {
            await Task.Delay(400);
            Complete();
        }


        private async void OnAddHabitClicked(PrincipleWrapper principleWrapper)
        {
            // Picks the first example group marked Fundamental and takes its first habit. The
            // habit is cloned before MyPrinciple is set.
            var habit = AppMechanics.Instance.habitSettings.examples.Find(c => c.Fundamental)
                .Habits[0]
                .DeepClone();
            habit.MyPrinciple = principleWrapper;
            
            await CreateCustomHabitPopup.Show(habit, OnCreatedHabit);
        }
    }

    /// <summary>
    /// An alternative implementation of CreateSecondHabit that is driven by journey milestones
    /// instead of principle cards.
    /// </summary>
    public class CreateSecondHabitTutorialStepOld : BaseTutorialStep
    {
        public CreateSecondHabitTutorialStepOld() : base(TutorialStepType.CreateSecondHabit)
        {
        }

        protected override async void TutorialBodyAsync()
        {
            // Depends on the ShowJourney step rather than CompleteHabit.
            await WaitUntilTrue(new TaskUtil.TaskCondition(
                () => Application.Current.MainPage is MainPage &&
                      TutorialModel.Instance.IsCompleted(TutorialStepType.ShowJourney)
                      && !PopupManager.HasOpenedPopups), 100);

            if (IsDisposed)
            {
                return;
            }

            if (Application.Current.MainPage is MainPage mainPage)
            {
                mainPage.IgnoreMilestoneEvents = true;

                // Only loaded lazy views are walked. If the journey view is not loaded yet, there
                // is nothing to silence.
                if (mainPage.LazyProgressView.IsLoaded)
                {
                    if (mainPage.LazyProgressView.Content is ProgressView progressView)
                    {
                        if (progressView.LazyJourneyView.IsLoaded)
                        {
                            if (progressView.LazyJourneyView.Content is JourneyView journeyView)
                            {
                                journeyView.IgnoreEvents = true;
                            }
                        }
                    }
                }

                // Subscribes before CompleteFtuePopup is shown, so a milestone completed while the
                // popup is open reaches the handler.
                JourneyModel.Instance.OnMilestoneCompleted += OnMilestoneCompleted;

                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await CompleteFtuePopup.Show();
                });
            }
        }

        private async void OnMilestoneCompleted(JourneyMilestoneWrapper journeyMilestoneWrapper)
        {
            // Unsubscribes first, so one subscription handles at most one milestone.
            JourneyModel.Instance.OnMilestoneCompleted -= OnMilestoneCompleted;
            
            if (Application.Current.MainPage is MainPage mainPage)
            {
                // The page is disabled before the null check. A null milestone returns without
                // re-enabling it or completing.
                mainPage.IsEnabled = false;
                if (journeyMilestoneWrapper == null)
                {
                    return;
                }
                
                if (mainPage.LazyProgressView.IsLoaded)
                {
                    if (mainPage.LazyProgressView.Content is ProgressView progressView)
                    {
                        if (progressView.LazyJourneyView.IsLoaded)
                        {
                            if (progressView.LazyJourneyView.Content is JourneyView journeyView)
                            {
                                var currentRenderer = journeyView?.GetCurrentRenderer();
                                currentRenderer.Refresh();
                                // Dims the current journey card to 30% opacity while the milestone
                                // popup is shown.
                                currentRenderer.Opacity = 0.3;
                                await Task.Delay(300);
                                await MilestoneCompletedPopup.Show(journeyMilestoneWrapper);

                                // Waits for the milestone popup and any others to close before
                                // advancing the journey.
                                await TaskUtil.WaitUntilTrueOnMainThread(
                                    new TaskUtil.TaskCondition(() => !PopupManager.HasOpenedPopups));
                                // If the step was disposed during the wait, the page is re-enabled
                                // and the method leaves without Complete.
                                if (IsDisposed)
                                {
                                    Application.Current.MainPage.IsEnabled = true;
                                    return;
                                }

                                await Task.Delay(200);

                                // Journey events are resumed only after ShowNext has finished.
                                await journeyView.ShowNext();
                                journeyView.IgnoreEvents = false;
                            }
                        }
                    }
                }

                mainPage.IgnoreMilestoneEvents = false;
            }

            // Runs even when the main page is not a MainPage, so the step still completes in that
            // case.
            Application.Current.MainPage.IsEnabled = true;
            Complete();

            if (Application.Current.MainPage is MainPage properMainPage)
            {
                // Pauses 600 ms after completing, then highlights the home tab icon.
                await Task.Delay(600);
                var mainFrame = properMainPage.HomeTabIcon.GetScreenFrame();
                await TutorialOverlay.ShowHighlight(
                    mainFrame, new TooltipData(mainFrame, TooltipPosition.Top,
                        "Let's see all our habits", "Return to the Home Screen", true, 12), OnHomeScreenClicked,
                    true,
                    true, true, false, true);
            }
        }

        private void OnHomeScreenClicked()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                // Tab index 0 is the one the tooltip calls the Home Screen.
                mainPage.NavigateTo(0);
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Removes the handler if the step is disposed before any milestone arrives.
            JourneyModel.Instance.OnMilestoneCompleted -= OnMilestoneCompleted;
        }
    }
}
