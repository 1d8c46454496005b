/*
 * Runs the journey tutorial step after the habit step is complete and the user is on the progress
 * tab. It scrolls the selected journey view to its end and shows the journey introduction popup.
 * It then reveals the next milestone and highlights it, and when that highlight finishes it shows
 * the completion popup and completes. Main page input is disabled during this sequence and
 * re-enabled on each exit path, including exceptions. If the selected progress page or journey
 * view cannot be found, the step completes without any highlight.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Journey;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Ftue;
using QuoteTest.Components.Popups.Journey;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.ReflectPrinciplesApp.NavigationPages;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Sharpnado.Presentation.Forms.CustomViews;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    public class ShowJourneyStep : BaseTutorialStep
    {
        public ShowJourneyStep() : base(TutorialStepType.ShowJourney) { }

        protected override async void TutorialBodyAsync()
        {
            // The selected tab index must equal the index of the progress tab, so the step starts
            // only once the user opens that tab.
            await WaitUntilTrue(new TaskUtil.TaskCondition(() =>
            {
                var mainPage = Application.Current.MainPage as MainPage;
                return mainPage != null &&
                       TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit) &&
                       mainPage.TabHost.SelectedIndex == mainPage.TabHost.Tabs.IndexOf(mainPage.ProgressTab);
            }), 100);
            
            if (IsDisposed)
            {
                return;
            }
            
            // Leaving here keeps the step from changing the tab the user is now on.
            if (IsCompleted)
            {
                return; //Dont go to back to tab that the user may have been on!!
            }
            
            // The short delay and the wait for open popups to close let earlier popups clear
            // first.
            await Task.Delay(200);
            await WaitUntilTrue(new TaskUtil.TaskCondition(() =>
            {
                return !PopupManager.HasOpenedPopups;
            }), 100);
            
            // Runs the journey sequence directly on the main thread without waiting for a click.
            await Device.InvokeOnMainThreadAsync(OnHighlightClicked);
        }

        /// <summary>
        /// Shows the navigation, waits for popups to close and highlights the progress tab with the
        /// page disabled. The tooltip callback is OnHighlightClicked, and input comes back once the
        /// highlight call returns.
        /// </summary>
        private async void NavigateToJourneyScreen()
        {
            await Task.Delay(100);
            
            Page currentPage = Application.Current.MainPage;
            var mainPage = currentPage as MainPage;
            if (mainPage != null)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    mainPage.ShowNavigation();
                    await TaskUtil.WaitUntilTrueOnMainThread(new TaskUtil.TaskCondition(() =>
                    {
                        return !PopupManager.HasOpenedPopups;
                    }), new TaskUtil.TaskCondition(() =>
                    {
                        return !(Application.Current.MainPage is MainPage);
                    }), 100);
                    
                    Application.Current.MainPage.IsEnabled = false;
                    var screenFrame = mainPage.ProgressTab.GetScreenFrame();
                    var tooltipData = new TooltipData(mainPage.ProgressTab, TooltipPosition.Top, "Your Journey starts here...", "Build your System", true, 14);
                    await TutorialOverlay.ShowHighlight(
                        screenFrame,
                        tooltipData,
                        OnHighlightClicked,
                        true, false, true, false, false
                    );

                    Application.Current.MainPage.IsEnabled = true;
                });
            }
        }

        private async void OnHighlightClicked()
        {
            try
            {
                JourneyView journeyView = null;
                if (Application.Current.MainPage is MainPage mainPage)
                {
                    Application.Current.MainPage.IsEnabled = false;
                    // Pages are wrapped in LazyView, so the real view is read from Content. If the
                    // selected page is not a progress view, or its selected page is not a journey
                    // view, the step completes with no highlight.
                    if ((mainPage.GetSelectedPage() as LazyView<ProgressView>)?.Content is ProgressView progressView)
                    {
                        journeyView =
                            (progressView.GetSelectedPage() as LazyView<JourneyView>)?.Content as JourneyView;
                        if (journeyView == null)
                        {
                            Application.Current.MainPage.IsEnabled = true;
                            Complete();
                            return;
                        }
                    }
                    else
                    {
                        Application.Current.MainPage.IsEnabled = true;
                        Complete();
                        return;
                    }
                }

                // Reached when the main page is not a MainPage at all. Input is restored, but
                // unlike the branches above the step is not completed.
                if (journeyView == null)
                {
                    Application.Current.MainPage.IsEnabled = true;
                    return;
                }
                // Scrolls to the end before the introduction so the next milestone is on screen
                // when it is revealed.
                journeyView.ScrollToEnd();

                await Task.Delay(100);
                await ShowJourneyIntroductionPopup.Show();
                
                // Wait for ShowJourneyIntroductionPopup to go and update
                await TaskUtil.WaitUntilTrueOnMainThread(new TaskUtil.TaskCondition(() =>
                {
                    return !PopupManager.HasOpenedPopups;
                }), new TaskUtil.TaskCondition(() =>
                {
                    return !(Application.Current.MainPage is MainPage);
                }), 100);
                
                // The step may have been disposed while the popup was open, and input is restored
                // before leaving.
                if (IsDisposed)
                {
                    Application.Current.MainPage.IsEnabled = true;
                    return;
                }
                
                await journeyView.ShowNext(2000);

                // With no current renderer nothing is highlighted and the step is not completed
                // here.
                var renderer = journeyView.GetCurrentRenderer();
                if (renderer != null)
                {
                    // The milestone is faded in to full opacity before its frame is measured for
                    // the highlight.
                    await renderer.FadeTo(1, length: 600);
                    
                    var screenFrame = renderer.MainFrame.GetScreenFrame();
                    var tooltipData = new TooltipData(renderer.MilestoneHolderMain, TooltipPosition.Top, "This is your next milestone to achieve.",
                        "Next Milestone", true, 14);
                    await TutorialOverlay.ShowHighlight(
                        screenFrame,
                        tooltipData,
                        OnFinishedJourneyView,
                        true, true, true, false, true, new Thickness(10));
                }
                // Input is restored after the highlight call returns.
                Application.Current.MainPage.IsEnabled = true;
            }
            catch (Exception)
            {
                // Any exception is swallowed, and the page is re-enabled so the UI is not left
                // locked.
                Application.Current.MainPage.IsEnabled = true;
            }
        }

        /// <summary>
        /// The current milestone is captured before the model moves on, so the completed popup
        /// shows the milestone that was just reached. IgnoreEvents blocks taps on the view until
        /// the next milestone has been shown.
        /// </summary>
        private async void OnMilestoneClicked(JourneyView journeyView)
        {
            JourneyMilestoneWrapper currentMilestone = JourneyModel.Instance.CurrentMilestone;
            journeyView.IgnoreEvents = true;
            
            var renderer = journeyView.GetCurrentRenderer();
            
            // Make Sure we update the model to be the next milestone.
            JourneyModel.Instance.UpdateCurrentMilestone(false);
            renderer?.Refresh();

            var currentRenderer = journeyView?.GetCurrentRenderer();
            currentRenderer.Refresh();
            // Dims the refreshed renderer to 0.3. After ShowNext, the renderer that is current
            // then is faded back to 1.
            currentRenderer.Opacity = 0.3;
            
            await MilestoneCompletedPopup.Show(currentMilestone);
            
            Application.Current.MainPage.IsEnabled = true;

            // Delay so if we are behind ShowMilestoneReachedPopup its animated
            await WaitUntilTrue(new TaskUtil.TaskCondition(() =>
            {
                return !PopupManager.HasOpenedPopups;
            }), 100);
            
            await Task.Delay(200);

            await journeyView.ShowNext(1000);
            
            journeyView.IgnoreEvents = false;
            
            var newCurrentRenderer = journeyView.GetCurrentRenderer();
            if (newCurrentRenderer != null)
            {
                await newCurrentRenderer.FadeTo(1, length: 600);

                var screenFrame = newCurrentRenderer.MainFrame.GetScreenFrame();
                var tooltipData = new TooltipData(newCurrentRenderer.MilestoneHolderMain, TooltipPosition.Top, "This is your next milestone to achieve.",
                    "Next Milestone", true, 14);
                await TutorialOverlay.ShowHighlight(
                    screenFrame,
                    tooltipData,
                    OnFinishedJourneyView,
                    true, true, true, false, true, new Thickness(10)
                );
            }
        }

        private async void OnFinishedJourneyView()
        {
            // Completes only after the completion popup has been awaited.
            await CompleteFtuePopup.Show();
            Complete();
        }

        /// <summary>
        /// Navigates to tab 0, then shows the completion popup on the main thread after a delay of
        /// 1000 so the navigation can finish first.
        /// </summary>
        private void OnHomeScreenClicked()
        {
            if (Application.Current.MainPage is MainPage mainPage)
            {
                mainPage.NavigateTo(0);

                // Wait for main page to navigate back
                TaskUtil.InvokeOnMainThread(() =>
                {
                    CompleteFtuePopup.Show();
                }, 1000);
            }
        }
    }
}
