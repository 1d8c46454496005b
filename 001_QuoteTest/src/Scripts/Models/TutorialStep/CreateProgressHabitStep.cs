/*
 * Shows the progress-habit popup to returning users. It does this only after the second-habit,
 * journey, mood-principle and complete-habit steps are done, and only once no popup is open. This
 * class never calls Complete.
 */
using System.Threading.Tasks;
using QuoteTest.Components.HomePage;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Ftue;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    public class CreateProgressHabitStep : BaseTutorialStep
    {
        public CreateProgressHabitStep() : base(TutorialStepType.CreateProgressHabit)
        {
        }

        protected override async void TutorialBodyAsync()
        {
            // Stops during a first session without showing anything.
            if (LoginModel.Instance.IsFirstSession)
            {
                return;
            }

            // These three checks run once, not in a loop. If a prerequisite is still incomplete,
            // the method simply returns.
            if (!TutorialModel.Instance.IsCompleted(TutorialStepType.CreateSecondHabit))
            {
                return;
            }

            if (!TutorialModel.Instance.IsCompleted(TutorialStepType.ShowJourney))
            {
                return;
            }
            
            if (!TutorialModel.Instance.IsCompleted(TutorialStepType.CreateMoodPrinciple))
            {
                return;
            }
            
            await WaitUntilTrue(new TaskUtil.TaskCondition(
                () => Application.Current.MainPage is MainPage &&
                      TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit)), 100);

            // The step may have been disposed during the wait above, so it bails out before
            // touching the UI.
            if (IsDisposed)
            {
                return;
            }
            
            if (Application.Current.MainPage is MainPage)
            {
                // The second condition becomes true once the main page is no longer a MainPage.
                await TaskUtil.WaitUntilTrueOnMainThread(
                    new TaskUtil.TaskCondition(() => !PopupManager.HasOpenedPopups),
                    new TaskUtil.TaskCondition(() => !(Application.Current.MainPage is MainPage)));
            
                await Task.Delay(800);

                // The same wait is repeated after the 800 ms pause, because a popup may open
                // during that gap.
                await TaskUtil.WaitUntilTrueOnMainThread(
                    new TaskUtil.TaskCondition(() => !PopupManager.HasOpenedPopups),
                    new TaskUtil.TaskCondition(() => !(Application.Current.MainPage is MainPage)));
                
                // Runs the popup on the main thread.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await CreateProgressHabitPopup.Show();
                });
            }

        }

    }
}
