/*
 * Fills a habit preview tab from the HabitWrapper carried by its binding context. Each time that
 * context changes to a HabitPreviewBindingContext, the wrapper is stored in a field, and the
 * renderers, labels, efficiency bar, streak graph and charts are refreshed from it. The update
 * methods read that stored field, so it must be set before they run. The streak graph and mood
 * chart refreshes are deferred through TaskUtil.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using System;
using QuoteTest.Components.Habits.HabitNameComponent;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Components.Popups.Habits.Preview.Tabs.Renderers;
using QuoteTest.Components.Stats;
using QuoteTest.Components.Stats.Charts;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.ProgressBar;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using Sharpnado.Presentation.Forms.CustomViews;

namespace QuoteTest.Components.Popups.Habits.Preview.Tabs {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitOverviewTab : ContentView, IHabitPopupTab {

        private HabitWrapper habit;

        public HabitOverviewTab ()
        {
            InitializeComponent ();
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            var habitPreviewBindingContext = BindingContext as HabitPreviewBindingContext;

            // Any other context type, or null, skips every update and leaves the previously stored
            // habit in place.
            if (habitPreviewBindingContext != null) {
                habit = habitPreviewBindingContext.HabitWrapper;
                UpdatePrincipleRenderer();
                UpdateHabitLabels();
                UpdateEfficiencyStats();
                UpdateStreakGraph();
                UpdateAvgChart(habitPreviewBindingContext.HabitWrapper);
                UpdateMoodChart(habitPreviewBindingContext.HabitWrapper);
            }
        }

        private void UpdateAvgChart(HabitWrapper habitWrapper) {
            HabitCompletionChart.HabitWrapper = habitWrapper;
            HabitCompletionChart.Refresh();
        }

        private void UpdateMoodChart(HabitWrapper habitWrapper) {
            if (habitWrapper.IsMoodHabit) {
                MoodLazyView.IsVisible = true;
                // The lazy view is loaded only the first time; later context changes reuse its
                // existing content.
                if (!MoodLazyView.IsLoaded) {
                    MoodLazyView.LoadView();
                }
                var tmpView = MoodLazyView.Content;
                var moodsAvgChartView = tmpView as MoodStatsPeriodControl;

                // If the loaded content is not a MoodStatsPeriodControl, no refresh is scheduled.
                if (moodsAvgChartView != null) {
                    TaskUtil.InvokeOnMainThread(() => {
                            moodsAvgChartView.Refresh();
                        }, 400);
                }
            } else {
                MoodLazyView.IsVisible = false;
            }
        }

        private void UpdatePrincipleRenderer() {
            MainHabitRenderer.BindingContext = habit;
            HabitNameProgressComponent.BindingContext = habit;
        }

        private void UpdateHabitLabels() {
            CurrentStreakLabel.Text = habit.CurrentStreak.ToString();
            TotalChekinsLabel.Text = habit.TotalCheckins.ToString ();
            CurrentLevel.Text = habit.Level.ToString();
        }

        private void UpdateEfficiencyStats() {
            float efficiency = HabitUtil.CalculateEfficiency(habit);
            // Clamped to 0..1 before display: 1.3 becomes 1 and shows 100%, and -0.2 becomes 0 and
            // shows 0%. The int cast truncates, so 0.756 shows 75%.
            efficiency = Math.Max(0f, efficiency);
            efficiency = Math.Min(efficiency, 1);
            EfficiencyLabel.Text = ((int)(efficiency * 100)).ToString () + "%";
            // The label is hidden first and fades in only after the progress bar animation's task
            // completes.
            EfficiencyLabel.Opacity = 0;
            EfficiencyProgressBar.AnimateProgress(efficiency).ContinueWith((result) => {
                    EfficiencyLabel.FadeTo(opacity: 1, length: 400);
                    });
        }

        private void UpdateStreakGraph() {
            // The provider is set immediately, while the graph refresh itself is deferred through
            // TaskUtil with a value of 100.
            StreakGraph.HistoryProvider = new HabitStreakHistoryProvider(habit);
            TaskUtil.InvokeOnMainThread(delegate {
                    StreakGraph.Refresh(habit.CurrentStreak, HabitUtil.GetHabitStreakHistory(habit, DisciplinePeriod.Week));
                }, 100);
        }

        /// <summary>
        /// Labels, efficiency, streak graph and mood chart are not refreshed here; they update only
        /// when the binding context changes.
        /// </summary>
        public void OnHabitUpdated() {
            MainHabitRenderer.Refresh ();
            HabitCompletionChart.Refresh();
        }
    }
}
