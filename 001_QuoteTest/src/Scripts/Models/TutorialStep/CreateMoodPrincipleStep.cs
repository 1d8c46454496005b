/*
 * Runs the tutorial step that has the user create the mood principle. Once the main page is up, it
 * completes at once if a mood principle already exists. Otherwise it locks the page, hides the
 * empty view and header, scrolls to the end of the principles list, and highlights the
 * add-principle button. Tapping it hides the button and opens the add-principle popup prefilled
 * from the tutorial settings. Creating the principle completes the step.
 */
using System.Threading.Tasks;
using QuoteTest.Components.HomePage;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    public class CreateMoodPrincipleStep : BaseTutorialStep
    {
        public CreateMoodPrincipleStep() : base(TutorialStepType.CreateMoodPrinciple)
        {
        }

        protected override async void TutorialBodyAsync()
        {
            // Waits only for the main page. Unlike later steps, this one depends on no other step.
            await WaitUntilTrue(new TaskUtil.TaskCondition(() => Application.Current.MainPage is MainPage), 100);

            // An existing mood principle means there is nothing to teach, so the step completes
            // without any UI.
            if (PrinciplesModel.Instance.MoodPrincipleWrapper != null)
            {
                Complete();
                return;
            }

            if (Application.Current.MainPage is MainPage mainPage)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    AnalyticsTracker.SendEvent("CreateMoodPrincipleStarted");
                    mainPage.IsEnabled = false;
                    mainPage.HideNavigation();
                    mainPage.HomeView.PrinciplesController.EmptyView.IsVisible = false;
                    // The header is disabled together with the page, so it cannot be used while
                    // the overlay is up.
                    mainPage.HomeView.HeaderControl.IsEnabled = false;
                    // Waits one second before scrolling the principles list to its end, where the
                    // add button sits.
                    await Task.Delay(1000);
                    await mainPage.HomeView.MainScroll.ScrollToAsync(mainPage.HomeView.PrinciplesController,
                        ScrollToPosition.End, true);

                    AddPrincipleHomeButton view = mainPage.HomeView.PrinciplesController.PrincipleHomeButton;
                    // If the button is missing, the page is restored and the method returns
                    // without Complete.
                    if (view == null)
                    {
                        mainPage.IsEnabled = true;
                        mainPage.ShowNavigation();
                        return;
                    }

                    Rectangle screenFrame = view.GetScreenFrame();
                    // The rectangle is rebuilt with unchanged values, so the highlight matches the
                    // button's frame exactly.
                    screenFrame = new Rectangle(
                        screenFrame.X, screenFrame.Y, screenFrame.Width,
                        screenFrame.Height);

                    TooltipData tooltipControl = new TooltipData(
                        view,
                        TooltipPosition.Top,
                        "Tap to create your first Principle!", null, true);

                    await TutorialOverlay.ShowHighlight(
                        screenFrame, tooltipControl,
                        OnPrincipleButtonClicked,
                        false, true, true, true, false,
                        Device.Idiom == TargetIdiom.Tablet ? 26 : 13);
                });
            }
        }

        private async void OnPrincipleButtonClicked()
        {
            MainPage mainPage = Application.Current.MainPage as MainPage;
            if (mainPage != null)
            {
                // The button is hidden before the popup opens. This class does not make it visible
                // again.
                mainPage.HomeView.PrinciplesController.PrincipleHomeButton.IsVisible = false;
            }

            await AddPrinciplePopup.ShowForTutorial(
                PrincipleWrapper.GetWrapper(AppMechanics.Instance.tutorialSettings.moodPrinciple), OnCreated);
        }

        /// <summary>
        /// The created principle is ignored. Any successful creation completes the step.
        /// </summary>
        private void OnCreated(PrincipleWrapper obj)
        {
            Complete();
        }
    }
}
