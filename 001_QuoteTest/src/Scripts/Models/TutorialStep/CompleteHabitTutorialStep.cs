/*
 * Runs a first-session tutorial on the home screen. It highlights the first principle and its
 * first habit, makes the user complete that habit, explains the Discipline bar, and then moves on
 * to navigation and a payment offer. Each step shows a TutorialOverlay highlight whose
 * after-callback starts the next step, so control passes along a chain of callbacks rather than
 * one awaited sequence. The main page is disabled at the start and re-enabled on early exits or
 * once the habit update arrives. Fields carry the habit view, renderer, tap timing and retry count
 * between callbacks, and OnContinueTooltipHide restores every control the steps switched off.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Habits;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Ftue;
using QuoteTest.Components.Popups.Habits;
using QuoteTest.Components.Popups.Navigation;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using PrincipleHomeScreenRenderer = QuoteTest.Components.Habits.PrincipleHomeScreenRenderer;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    
    /// <summary>
    /// Tutorial step registered as TutorialStepType.CompleteHabit; its methods form one callback
    /// chain that starts in TutorialBodyAsync.
    /// </summary>
    public class CompleteHabitTutorialStep : BaseTutorialStep
    {
        /// <summary>
        /// Set only when a tap is accepted in TryCompleteHabit; while it is null, OnHabitCompleted
        /// ignores habit updates, and ShowContinueTooltip clears it again.
        /// </summary>
        private HabitView _targetHabitView;
        /// <summary>
        /// Kept from GuideToFullPrinciple so that ShowCompletionMessage, reached later through the
        /// habit-update event, can highlight the same principle.
        /// </summary>
        private PrincipleHomeScreenRenderer _principleHomeScreenRenderer;
        /// <summary>
        /// Time the tap prompt was shown; it is refreshed only on the first and second showing, so
        /// from the third try on the 5-second check counts from the second showing.
        /// </summary>
        private DateTime shownTapTooltip;
        /// <summary>
        /// Number of taps rejected as too early; 0, 1 and 2 or more pick the three prompt texts in
        /// ShowCompleteHabit.
        /// </summary>
        private int currentTry;

        public CompleteHabitTutorialStep() : base(TutorialStepType.CompleteHabit)
        {   
        }

        /// <summary>
        /// Entry point of the step: it waits for MainPage, then runs the first highlight on the
        /// main thread; every later step is reached through overlay callbacks.
        /// </summary>
        protected override async void TutorialBodyAsync()
        {
            // Holds the step until the main page is a MainPage; the pattern match below is still
            // needed to get the typed variable.
            await WaitUntilTrue(() => Application.Current.MainPage is MainPage);

            if (Application.Current.MainPage is MainPage mainPage)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    AnalyticsTracker.SendEvent("CompleteHabit_ShowPrincipleStep");
                    // Disables the page so only the overlay takes input; each early return below
                    // turns it back on.
                    mainPage.IsEnabled = false;
                    
                    // Gives the home view 900 ms before the renderer lookup, scroll and frame
                    // measurements below.
                    await Task.Delay(900);

                    var principleRenderer = mainPage.HomeView.PrinciplesController.GetPrincipleRenderer(0);

                    // No first principle means nothing to point at: input and navigation are
                    // restored and the chain ends here.
                    if (principleRenderer == null)
                    {
                        mainPage.IsEnabled = true;
                        mainPage.ShowNavigation();
                        return;   
                    }
                    
                    // Scrolls before measuring, so the screen frames read afterwards match the
                    // scrolled position.
                    await mainPage.HomeView.MainScroll.ScrollToAsync(principleRenderer, ScrollToPosition.Start, true);
                    
                    // Hidden for the whole tutorial and made visible again in
                    // OnContinueTooltipHide.
                    mainPage.HomeView.PrinciplesController.PrincipleHomeButton.IsVisible = false;

                    var targetFrame = principleRenderer.GetScreenFrame();

                    var habitView = principleRenderer.GetFirstHabitView();

                    var habitWrapper = habitView?.GetMyHabit;

                    // The tutorial needs a habit that can still be completed; a missing view or
                    // wrapper, or a habit already done today, ends the tutorial with input
                    // restored.
                    if (habitView == null || habitWrapper == null || habitWrapper.IsCompletedForToday())
                    {
                        Application.Current.MainPage.IsEnabled = true;
                        mainPage.ShowNavigation();
                        return;
                    }

                    // A zero offset leaves X, Y and width unchanged, so only the height changes
                    // below.
                    var offset = new Thickness(0);

                    // -5 on every device except iOS tablets shrinks the highlight corner radius
                    // slightly.
                    var addHokderRadiusOffset = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : -5;

                    var correctedFrame = principleRenderer.ContentHolder.GetScreenFrame();

                    // Subtracting the content holder height keeps only the upper part of the
                    // renderer: a frame height of 300 and a holder height of 200 give a highlight
                    // 100 high.
                    targetFrame = new Rectangle(x: targetFrame.X - offset.Left,
                        y: targetFrame.Y - offset.Top,
                        width: targetFrame.Width + offset.Left + offset.Right,
                        height: targetFrame.Height + offset.Top + offset.Bottom - correctedFrame.Height);

                    var tooltipData =  new TooltipData(targetFrame, TooltipPosition.Top, @"Your reason **why** you want a habit", "This is your Principle");

                    // When closed, the overlay continues to GuideToShownHabit; only two corner
                    // values are rounded because this highlight covers the upper part of the card.
                    await TutorialOverlay.ShowHighlight(
                        targetFrame,
                        tooltipData,
                        () => GuideToShownHabit(principleRenderer, habitView),
                        
                        showCloseButton: true,
                        canCloseOnTap: true,
                        canClose: true,
                        canSkip: true,
                        canSkipOnBackButton: false,
                        new Thickness(principleRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                            principleRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 0, 0));
                    
                    await Task.Delay(500);
                });
            }
        }

        /// <summary>
        /// Second step: highlights the principle card without its add-habit area, anchors the
        /// tooltip under the habit view and pulses the habit name.
        /// </summary>
        private async void GuideToShownHabit(PrincipleHomeScreenRenderer principleHomeScreenRenderer, HabitView habitView)
        {
            AnalyticsTracker.SendEvent("CompleteHabit_ShowHabitStep");

            var principleFrame = principleHomeScreenRenderer.GetScreenFrame();

            var offset = new Thickness(0);
            
            var addHokderRadiusOffset = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : -5;

            var addButtonFrame = principleHomeScreenRenderer.AddHabitHolder.GetScreenFrame();

            // The add-habit holder height is cut off: a card height of 400 and a holder height of
            // 60 give 340.
            principleFrame = new Rectangle(x: principleFrame.X - offset.Left,
                y: principleFrame.Y - offset.Top,
                width: principleFrame.Width + offset.Left + offset.Right,
                height: principleFrame.Height + offset.Top + offset.Bottom - addButtonFrame.Height);

            var tooltipData = new TooltipData(habitView, TooltipPosition.Bottom,
                "Every Habit must have a Principle behind it" , "and this is your Habit", hasFooter: true);
            // The pulse keeps running until GuideToFullPrinciple stops it.
            habitView.PulseName();

            await TutorialOverlay.ShowHighlight(
                principleFrame,
                tooltipData,
                () => GuideToFullPrinciple(principleHomeScreenRenderer, habitView),
                showCloseButton: true,
                canCloseOnTap: true,
                canClose: true,
                canSkip: true, canSkipOnBackButton: false,
                new Thickness(principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                    principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 0, 0));
        }

        /// <summary>
        /// Third step: highlights the whole principle card with all four corners rounded, then
        /// moves to the completion prompt.
        /// </summary>
        private async void GuideToFullPrinciple(PrincipleHomeScreenRenderer principleHomeScreenRenderer, HabitView habitView)
        {
            AnalyticsTracker.SendEvent("CompleteHabit_ShowPrincipleStep_2");

            var principleFrame = principleHomeScreenRenderer.GetScreenFrame();
            // With offsetTop at 0 the rectangle below equals the measured frame.
            var offsetTop = 0;
            var offset = new Thickness(0, offsetTop, 0, 0);
            
            habitView.StopPulseName();
            
            // Stored for ShowCompletionMessage, which runs from the event handler and has no
            // parameters.
            _principleHomeScreenRenderer = principleHomeScreenRenderer;

            var addHokderRadiusOffset = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : -5;

            principleFrame = new Rectangle(x: principleFrame.X - offset.Left,
                y: principleFrame.Y - offset.Top,
                width: principleFrame.Width + offset.Left + offset.Right,
                height: principleFrame.Height + offset.Top + offset.Bottom);

            var tooltipData = new TooltipData(principleHomeScreenRenderer, TooltipPosition.Top,
                "By Building Habits, you are Living by your Principles, and **building true Confidence**" , null, hasFooter: true);

            await TutorialOverlay.ShowHighlight(
                principleFrame,
                tooltipData,
                () => GuideToCompleteHabit(habitView),
                showCloseButton: true,
                canCloseOnTap: true,
                canClose: true,
                canSkip: true, canSkipOnBackButton: false,
                new Thickness(principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                    principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                    principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                    principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset));
        }

        /// <summary>
        /// Subscribes to habit updates before the completion prompt appears, so the update caused
        /// by the accepted tap is caught. Retries call ShowCompleteHabit directly, so the handler
        /// is added only once.
        /// </summary>
        private async void GuideToCompleteHabit(HabitView habitView)
        {
            AnalyticsTracker.SendEvent("CompleteHabitTutorialHideHabitTooltip");

            HabitModel.Instance.OnHabitUpdated += OnHabitCompleted;
            // Stops a tap on the habit from opening its preview popup during the prompt;
            // re-enabled in OnContinueTooltipHide.
            habitView.CanOpenHabitPreviewPopup = false;
            
            ShowCompleteHabit(habitView);
        }

        /// <summary>
        /// Completion prompt; TryCompleteHabit re-enters it after each early tap, with currentTry
        /// raised to change the text.
        /// </summary>
        private async void ShowCompleteHabit(HabitView habitView)
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                // Disabled together with the principle's popup and add-habit actions, so the
                // prompt is the only thing the user can act on. OnContinueTooltipHide turns these
                // back on.
                mainPage.HomeView.TimelineController.IsEnabled = false;

                var principleRenderer = mainPage.HomeView.PrinciplesController.GetPrincipleRenderer(0);

                if (principleRenderer != null)
                {
                    principleRenderer.CanOpenPrinciplePopup = false;
                    principleRenderer.CanAddHabitEnabled = false;
                    
                    var offset = new Thickness(0);

                    var targetFrame = principleRenderer.GetScreenFrame();

                    targetFrame = new Rectangle(x: targetFrame.X - offset.Left,
                        y: targetFrame.Y - offset.Top,
                        width: targetFrame.Width + offset.Left + offset.Right,
                        height: targetFrame.Height + offset.Top + offset.Bottom);
                    
                    habitView.PulseAnimation();

                    // Refreshing the timestamp on only the first two showings makes later prompts
                    // accept any tap more than 5 seconds after the second one.
                    if (currentTry <= 1)
                    {
                        shownTapTooltip = DateTime.Now;
                    }

                    string text;

                    if (currentTry == 0)
                    {
                        text = "Now go and drink a glass of water.\n\nWhen finished, TAP on +1 button to complete a Habit";
                    }
                    else if (currentTry == 1)
                    {
                        text = "Don't cheat, go and drink a glass of water\n\nWhen finished, TAP on +1 button to complete the Habit";
                    }
                    else
                    {
                        text = "If you are going to cheat on your habits you better stop waisting your time and uninstall the app.\n\nWhen finished, TAP on +1 button to complete the Habit";
                    }
                    
                    var tooltipData = new TooltipData(habitView.HabitIcon, TooltipPosition.Bottom, text);
                    
                    var addHokderRadiusOffset = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : -5;

                    // The user cannot close or skip this overlay, except with the back button.
                    // Closing it calls TryCompleteHabit, which decides whether the tap counts.
                    await TutorialOverlay.ShowHighlight(
                        targetFrame,
                        tooltipData,
                        () => TryCompleteHabit(habitView),
                        showCloseButton: true,
                        canCloseOnTap: true,
                        canClose: false,
                        canSkip: false, 
                        canSkipOnBackButton: true,
                        new Thickness(principleRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                        principleRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                        principleRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                        principleRenderer.MainFrameCornerRadius + addHokderRadiusOffset));
                }
            }
            else
            {
                // Without a MainPage there is nothing to highlight, so input is re-enabled and the
                // chain stops.
                Application.Current.MainPage.IsEnabled = true;
            }
        }

        /// <summary>
        /// Removes the habit-update handler in case the step is disposed before the habit was
        /// completed.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            
            HabitModel.Instance.OnHabitUpdated -= OnHabitCompleted;
        }

        /// <summary>
        /// Rejects taps made within 5 seconds of the prompt. Example: shown at 10:00:00 and tapped
        /// at 10:00:03, 3 s is not over 5, so currentTry becomes 1 and the prompt returns with the
        /// second text and a vibration. A tap at 10:00:08 is accepted: it stores the view and calls
        /// the habit's add action.
        /// </summary>
        private void TryCompleteHabit(HabitView habitView)
        {
            if (DateTime.Now - shownTapTooltip > TimeSpan.FromSeconds(5))
            {
                _targetHabitView = habitView;
                habitView.OnAddIconHolder();
            }
            else
            {
                currentTry++;
                
                ShowCompleteHabit(habitView);
                HapticFeedbackUtil.Vibrate();
            }
        }

        /// <summary>
        /// Receives every habit update, but acts only after a tap was accepted, when
        /// _targetHabitView is set.
        /// </summary>
        private async void OnHabitCompleted(HabitWrapper habitWrapper)
        {
            if (_targetHabitView == null)
            {
                return;
            }

            Application.Current.MainPage.IsEnabled = true;
                    
            // Closes the completion overlay if it is still open, without running its callback.
            PopupManager.FindOpenedPopup<TutorialOverlay>()?.Close(false);

            AnalyticsTracker.SendEvent("CompleteHabitTutorialAnimateTap");
            
            // Unsubscribes at once, so only the first update after the accepted tap advances the
            // tutorial.
            HabitModel.Instance.OnHabitUpdated -= OnHabitCompleted;
            
            await Task.Delay(500);

            // wait untill open popups are closed
            await WaitUntilTrue(() => !PopupManager.HasOpenedPopups);
            
            // Runs only once no popup remains, so the next highlight is not drawn under another
            // popup.
            ShowCompletionMessage();
        }

        /// <summary>
        /// Completion message step; it depends on _targetHabitView and
        /// _principleHomeScreenRenderer, both set earlier in the chain.
        /// </summary>
        private async void ShowCompletionMessage()
        {
            AnalyticsTracker.SendEvent("CompleteHabit_CompletionMessage");

            _targetHabitView.PulseTimesLabel();
            
            var frame = _principleHomeScreenRenderer.GetScreenFrame();
                
            var offset = new Thickness(0);
            
            var addHokderRadiusOffset = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ? 0 : -5;

            var addButtonFrame = _principleHomeScreenRenderer.AddHabitHolder.GetScreenFrame();
                
            // Same height cut as in GuideToShownHabit, leaving out the add-habit area.
            frame = new Rectangle(x: frame.X - offset.Left,
                    y: frame.Y - offset.Top,
                    width: frame.Width + offset.Left + offset.Right,
                    height: frame.Height + offset.Top + offset.Bottom - addButtonFrame.Height);
                
            var tooltipData = new TooltipData(_targetHabitView, TooltipPosition.Bottom,
                "Being hydrated feels good, doesn't it.\n\nYou have just two more glasses left to complete this habit today!", null, hasFooter: false);
                
            await TutorialOverlay.ShowHighlight(
                frame,
                tooltipData,
                ShowContinueTooltip,
                    
                showCloseButton: true,
                canCloseOnTap: true,
                canClose: true,
                canSkip: true, 
                canSkipOnBackButton: true,
                new Thickness(_principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                    _principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                    _principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset, 
                    _principleHomeScreenRenderer.MainFrameCornerRadius + addHokderRadiusOffset));
        }

        /// <summary>
        /// Stops the pulse and clears the target, so later habit updates are ignored, then opens
        /// the contract popup, whose callback continues with the Discipline intro.
        /// </summary>
        private async void ShowContinueTooltip()
        {
            _targetHabitView?.StopPulseTimesLabel();
            _targetHabitView = null;
            
            AnalyticsTracker.SendEvent("OpenFtueContractPopup");

            await FtueContractPopup.Show(ShowDisciplineIntro);
        }

        /// <summary>
        /// Highlights the whole Discipline control with its own corner radius before the today and
        /// week parts.
        /// </summary>
        private async void ShowDisciplineIntro()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                AnalyticsTracker.SendEvent("CompleteHabit_DisciplineIntro");
                
                var targetDisciplineFrame = mainPage.HomeView.TimelineController.DisciplineControl.GetScreenFrame();

                const string Text = @"Completing habits builds **Discipline**";

                var tooltipData =  new TooltipData(targetDisciplineFrame, TooltipPosition.Bottom, Text, null, true);
                
                await TutorialOverlay.ShowHighlight(
                    targetDisciplineFrame, 
                    tooltipData,
                    ShowTodayDisciplineTooltip,
                    
                    showCloseButton: true,
                    canCloseOnTap: true,
                    canClose: true,
                    canSkip: true, 
                    canSkipOnBackButton: true,
                    new Thickness(mainPage.HomeView.TimelineController.DisciplineControl.CornerRadius));
            }
            else
            {
                Application.Current.MainPage.IsEnabled = true;
            }
        }

        /// <summary>
        /// Highlights the top half of the Discipline control plus 10 points: a control 200 high
        /// gives a highlight 110 high starting at its top.
        /// </summary>
        private async void ShowTodayDisciplineTooltip()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                AnalyticsTracker.SendEvent("CompleteHabit_DisciplineIntro_Today");

                var targetHighlight = mainPage.HomeView.TimelineController.DisciplineControl.GetScreenFrame();
                var radius = mainPage.HomeView.TimelineController.DisciplineControl.CornerRadius;
                // Only two corner values are rounded, matching the upper half; the weekly step
                // rounds the other two.
                var radiusThickness = new Thickness(radius, radius, 0, 0);

                var todayDisciplineGoal = DisciplineModel.Instance.GetSnapshotForToday();
                
                targetHighlight = new Rectangle(targetHighlight.X, targetHighlight.Y, targetHighlight.Width, targetHighlight.Height / 2.0 + 10);

                // SwapPlaceholders puts today's goal into the {0} slot.
                var text = "Your goal for today is to collect {0} Discipline point(s), and you have one point in progress from the habit \"Drink a glass of water\"".SwapPlaceholders(todayDisciplineGoal.Goal);
                
                await TutorialOverlay.ShowHighlight(
                    targetRectangle: targetHighlight,
                    tooltipData: new TooltipData(targetHighlight,  TooltipPosition.Bottom,
                        text, null, true),
                    afterCallback: ShowWeeklyDisciplineTooltip,
                    
                    showCloseButton: true,
                    canCloseOnTap: true,
                    canClose: true,
                    canSkip: true, 
                    canSkipOnBackButton: true,
                    radius: radiusThickness);
            }
            else
            {
                Application.Current.MainPage.IsEnabled = true;
            }
        }

        /// <summary>
        /// Highlights the bottom half of the Discipline control minus 5 points.
        /// </summary>
        private async void ShowWeeklyDisciplineTooltip()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                AnalyticsTracker.SendEvent("CompleteHabit_DisciplineIntro_Week");

                var targetHighlight = mainPage.HomeView.TimelineController.DisciplineControl.GetScreenFrame();
                var radius = mainPage.HomeView.TimelineController.DisciplineControl.CornerRadius;
                var radiusThickness = new Thickness(0, 0,radius, radius);
                
                var weekDisciplineGoal = DisciplineModel.Instance.GetSnapshotForWeek();

                var text = "Your goal for this week is to collect {0} Discipline points.\n\nThe length of the bar represents your **Potential** - the amount of Discipline you would collect if you completed **all your habits** this week".SwapPlaceholders(weekDisciplineGoal.Goal);

                var targetHeight = targetHighlight.Height / 2.0 - 5;
                
                // For a control 200 high, targetHeight is 95 and Y moves down by 200 - 95 = 105,
                // so the rectangle covers the bottom 95 points.
                targetHighlight = new Rectangle(targetHighlight.X, targetHighlight.Y + targetHighlight.Height - targetHeight, targetHighlight.Width, targetHeight);
                
                await TutorialOverlay.ShowHighlight(
                    targetRectangle: targetHighlight,
                    tooltipData: new TooltipData(targetHighlight, TooltipPosition.Bottom,
                        text , null, true),
                    afterCallback: ShowFinalDisciplineTooltip,
                    
                    showCloseButton: true,
                    canCloseOnTap: true,
                    canClose: true,
                    canSkip: true, 
                    canSkipOnBackButton: true,
                    radius: radiusThickness);
            }
            else
            {
                Application.Current.MainPage.IsEnabled = true;
            }
        }

        /// <summary>
        /// Highlights a narrower inner part of the Discipline control to point at the Potential
        /// bar.
        /// </summary>
        private async void ShowFinalDisciplineTooltip()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                AnalyticsTracker.SendEvent("CompleteHabit_DisciplineIntro_Final");

                var targetHighlight = mainPage.HomeView.TimelineController.DisciplineControl.GetScreenFrame();
                var radius = mainPage.HomeView.TimelineController.DisciplineControl.CornerRadius;
                var radiusThickness = new Thickness(radius, radius, radius, radius);
                
                // For a control 300 wide, the width is 120 and X moves by 60 + 30 = 90; the
                // rectangle starts 30 lower and is 30 shorter.
                var weekPotentialWidth = targetHighlight.Width / 2.5;

                targetHighlight = new Rectangle(targetHighlight.X + weekPotentialWidth / 2.0 + 30, targetHighlight.Y + 30, weekPotentialWidth, targetHighlight.Height - 30);
                
                var weekDisciplineGoal = DisciplineModel.Instance.GetSnapshotForWeek();

                var text = "Currently your Potential is bellow your goals.\n\nYou need to **add more habits!**".SwapPlaceholders(weekDisciplineGoal.Goal);
                
                await TutorialOverlay.ShowHighlight(
                    targetRectangle: targetHighlight,
                    tooltipData: new TooltipData(targetHighlight, TooltipPosition.Bottom,
                        text , null, true),
                    afterCallback: ShowFinalTooltip,
                    
                    showCloseButton: true,
                    canCloseOnTap: true,
                    canClose: true,
                    canSkip: true, 
                    canSkipOnBackButton: true,
                    radius: radiusThickness);
                
            }
            else
            {
                Application.Current.MainPage.IsEnabled = true;
            }
        }

        /// <summary>
        /// Last tooltip: pulses the add button and uses TooltipPopup rather than the overlay, with
        /// OnFinalTooltipClicked as its callback.
        /// </summary>
        private async void ShowFinalTooltip()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                mainPage.PulseAddButton();
                AnalyticsTracker.SendEvent("CompleteHabit_AddButton");

                await TooltipPopup.ShowTooltip(new TooltipData(mainPage.AddPrincipleButton.GetScreenFrame(),
                    TooltipPosition.Top,
                    "Continue with adding your Habits and Principles"), true, true,
                    OnFinalTooltipClicked);
                
            }
        }

        /// <summary>
        /// Shows the add-button navigation popup, restores the home screen, then waits for every
        /// popup to close before the payment offer.
        /// </summary>
        private async void OnFinalTooltipClicked()
        {
            await AddButtonNavigationPopup.Show();

            OnContinueTooltipHide();
            
            await Task.Delay(500);

            // wait untill open popups are closed
            await WaitUntilTrue(() => !PopupManager.HasOpenedPopups);
            
            ShowPaymentPopup();
        }

        /// <summary>
        /// Undoes what the steps turned off: the header, timeline, principle home button, principle
        /// actions and the habit preview popup.
        /// </summary>
        private async void OnContinueTooltipHide()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                // Refreshes the principle list before the first renderer is looked up again below.
                mainPage.HomeView.UpdatePrincipleList();
                
                mainPage.HomeView.HeaderControl.IsEnabled = true;
                mainPage.HomeView.HeaderControl.FadeTo(1, 400);
                
                mainPage.HomeView.TimelineController.IsEnabled = true;
                mainPage.HomeView.TimelineController.FadeTo(1, 400);
                
                mainPage.HomeView.PrinciplesController.PrincipleHomeButton.IsVisible = true;

                var principle = mainPage.HomeView.PrinciplesController.GetPrincipleRenderer(0);

                if (principle != null)
                {
                    principle.CanOpenPrinciplePopup = true;
                    principle.CanAddHabitEnabled = true;
                    mainPage.HomeView.PrinciplesController.EnableAll();
                }

                var habit = principle?.GetFirstHabitView();
                
                if (habit != null)
                {
                    habit.CanOpenHabitPreviewPopup = true;
                }
                
                // Shows navigation with only the add button, then the first-session tabs.
                mainPage.ShowNavigationOnlyWithAddButton();
                mainPage.ShowTabsForFirstSession();
            }
        }
        
        /// <summary>
        /// Final step of the chain: opens the payment popup with the FtueOffer reason and trial
        /// priority.
        /// </summary>
        private async void ShowPaymentPopup()
        {
            await PaymentConversionPopup.ShowWithTrialPriority(GoPremiumReason.FtueOffer);
        }
    }
}
