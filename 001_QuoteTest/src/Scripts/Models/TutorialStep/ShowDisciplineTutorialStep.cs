/*
 * Runs a tutorial step that highlights the discipline control on the home timeline once the
 * habit-completion step is done. Two tooltips follow, then a crossover popup and a payment
 * conversion offer, and the step completes. Control moves through callbacks: dismissing the first
 * highlight calls OnShownDisciplineTooltip, which shows the second tooltip. Dismissing that leads
 * to the crossover popup, and its finish shows the payment popup and then calls Complete. If the
 * main page is no longer a MainPage when the second tooltip is due, the chain goes straight to the
 * crossover popup.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Discipline;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Ftue;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities.Charts.Microcharts.Constants;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    public class ShowDisciplineTutorialStep : BaseTutorialStep
    {
        public ShowDisciplineTutorialStep() : base(TutorialStepType.ShowDiscipline) { }

        protected override async void TutorialBodyAsync()
        {
            // Waits for three things together: the habit step is completed, no popup is open, and
            // the main page is a MainPage.
            await WaitUntilTrue(
                new TaskUtil.TaskCondition(() =>
                {
                    return TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit) &&
                           !PopupManager.HasOpenedPopups &&
                           Application.Current.MainPage is MainPage;
                }), 30);

            // The step can be disposed during the wait, and nothing further runs then.
            if (IsDisposed)
            {
                return;
            }

            var mainPage = Application.Current.MainPage as MainPage;
            if (mainPage != null)
            {
                // Each wait pairs the no-popup condition with one that becomes true once the main
                // page is no longer a MainPage. The wait is repeated after a 200 ms pause so that
                // a popup opened in that gap is also waited out.
                await TaskUtil.WaitUntilTrueOnMainThread(new TaskUtil.TaskCondition(() =>
                {
                    return !PopupManager.HasOpenedPopups;
                }), new TaskUtil.TaskCondition(() =>
                {
                    return !(Application.Current.MainPage is MainPage);
                }), 20);
                await Task.Delay(200);
                await TaskUtil.WaitUntilTrueOnMainThread(new TaskUtil.TaskCondition(() =>
                {
                    return !PopupManager.HasOpenedPopups;
                }), new TaskUtil.TaskCondition(() =>
                {
                    return !(Application.Current.MainPage is MainPage);
                }), 20);

                // Reading screen frames and showing the overlay touch UI elements, so they run on
                // the main thread.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    var target = (VisualElement)mainPage.HomeView.TimelineController.DisciplineControl;
                    var screenFrame = target.GetScreenFrame();
                    var disciplineData = DisciplineModel.Instance.GetDefaultHistoryData();
                    disciplineData.penaltyLineMode = LineMode.None;
                    disciplineData.targetLineMode = LineMode.None;

                    // The control is enabled and made fully opaque so the highlighted element can
                    // be seen and used under the overlay.
                    target.IsEnabled = true;
                    target.Opacity = 1;

                    var tooltipData = new TooltipData(screenFrame, TooltipPosition.Bottom,
                        "A measure of your consistency and dedication." +
                        $"{"\n\n" + "Each habit done increases it by 1, each habit missed decreases it by 1. You start with {0} points.".SwapPlaceholders(Messages.AppMechanics.AppMechanics.Instance.disciplineSettings.startDiscipline)}",
                        "This is your Discipline", true, 12);
                    await TutorialOverlay.ShowHighlight(
                        screenFrame,
                        tooltipData,
                        OnShownDisciplineTooltip,
                        true, true, true, true, true
                    );
                });
            }
        }

        /// <summary>
        /// Callback for dismissing the first tooltip, and it highlights the same discipline control
        /// again for the second tooltip.
        /// </summary>
        private async void OnShownDisciplineTooltip()
        {
            var mainPage = Application.Current.MainPage as MainPage;
            if (mainPage != null)
            {
                var disciplineControl = mainPage.HomeView.TimelineController.DisciplineControl;

                var homePageMilestone = disciplineControl.GetScreenFrame();
                // The 200 ms pause lets the first overlay go away before the next one is shown.
                await Task.Delay(200);
                await TutorialOverlay.ShowHighlight(homePageMilestone,
                    new TooltipData(homePageMilestone, TooltipPosition.Bottom,
                        "Pace yourself! Most people give up on habits as they try to change too many things at once.\n" +
                        "\n" +
                        "On the other hand don't make a habit of ignoring habits.\n" +
                        "\n" +
                        "Weekly goals will keep you motivated while preventing you from burning out.".SwapPlaceholders(
                            DisciplineModel.Instance.LastEntryPoints),
                        "and your Weekly goals", true, 12),
                    OnFinishSecondTooltip,
                    true, true, true, true, true
                );
            }
            else
            {
                await CrossoverPopup.Show(OnCrossoverPopupFinished);
            }
        }

        private async void OnFinishSecondTooltip()
        {
            await CrossoverPopup.Show(OnCrossoverPopupFinished);
        }

        /// <summary>
        /// Complete runs only after the payment popup has been awaited, so the step stays active
        /// until the offer closes.
        /// </summary>
        private async void OnCrossoverPopupFinished()
        {
            await PaymentConversionPopup.Show(true, GoPremiumReason.FtueOffer);
            Complete();
        }
    }
}
