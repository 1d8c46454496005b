/*
 * A tutorial carousel step that shows the discipline chart with a fixed sample week and walks the
 * user through two chained highlight tooltips. Prepare builds the chart data from the discipline
 * settings and draws it once with a fixed value. Show opens the first highlight, and its callback
 * restyles the chart, redraws it with currentDisciplinePoints, then opens a second highlight whose
 * callback is Next. AfterHide releases the background image, and PreloadImages binds it again
 * through a dynamic resource key. Prepare must run before the first tooltip callback, because that
 * callback reuses the chart data and point value Prepare stores.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using QuoteTest.Components.Discipline;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities.Charts.Microcharts;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisciplineStep : BaseCarouselStep
    {
        /// <summary>
        /// Set in Prepare and reused when OnShownDisciplineTooltip redraws the chart.
        /// </summary>
        private DisciplineChartData disciplineChartData;
        
        /// <summary>
        /// Passed to SetDynamicResource, so it is read as a resource key rather than as an image
        /// source.
        /// </summary>
        public string BackgroundImageSource { get; set; }

        public DisciplineStep()
        {
            InitializeComponent();
        }
        
        protected override View BtnNextView
        {
            // No next-button view is supplied; this step moves on through the Next callback of its
            // second tooltip.
            get { return null; }
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);

            BackgroundImage.SetDynamicResource(CachedImage.SourceProperty, BackgroundImageSource);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the design width MadeForWidth, then scaled by this factor
            // to fit the real width.
            var widthScale = ViewUtility.CalculateScaleForWidth(width);

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            
            MainHolder.ScaleX = widthScale;
            ContentHolder.ScaleY = widthScale;
        }
        
        public override void AfterHide(object bindingContext)
        {
            base.AfterHide(bindingContext);
            
            // Evicts the image from the memory cache before the source is cleared, so the
            // collection below can reclaim it; PreloadImages binds the image again.
            ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImage.Source?.ToString(), CacheType.Memory, false);
            BackgroundImage.Source = null;
            BackgroundImage.IsVisible = false;
            
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }
        
        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);

            // Example: if today's midnight is day D, startDate is D-1 and toDate is D+6, a
            // seven-day span for both interpolated target lines.
            DateTime endDate = TimeUtil.GetTodayMidnight();
            DateTime startDate = endDate.AddDays(-1);
            DateTime toDate = startDate.AddDays(7);
            DisciplineSettings settings = AppMechanics.Instance.disciplineSettings;
            // Two points above endGoal, so the redrawn chart sits just above the final weekly
            // goal.
            currentDisciplinePoints = settings.endGoal + 2;
            
            var goalTarget = DisciplineModel.InterpolateGoalPoints(startDate, toDate, settings.startGoal, settings.endGoal);
            var penaltyTarget = DisciplineModel.InterpolateGoalPoints(startDate, toDate, settings.lowStart, settings.lowEnd);
            disciplineChartData = new DisciplineChartData
            {
                historyWrappers = CreateMyHistory(startDate),
                goalTarget = goalTarget,
                penaltyTarget = penaltyTarget,
                ShowOnlyFirstAndLast = true
            };
            // This first draw uses the fixed value 124; the tooltip callback redraws with
            // currentDisciplinePoints.
            DisciplineControl.Refresh(124, disciplineChartData);
        }

        private int currentDisciplinePoints;

        /// <summary>
        /// Returns seven sample entries on consecutive days starting at startDate, with hard-coded
        /// points rising from 100 to 119.
        /// </summary>
        private List<DisciplineDefinition.DisciplineHistoryWrapper> CreateMyHistory(DateTime startDate)
        {
            List<DisciplineDefinition.DisciplineHistoryWrapper> result = new List<DisciplineDefinition.DisciplineHistoryWrapper>();

            DateTime start = startDate;
            result.Add(new DisciplineDefinition.DisciplineHistoryWrapper(100, start));
            start = start.AddDays(1);
            result.Add(new DisciplineDefinition.DisciplineHistoryWrapper(103, start));
            start = start.AddDays(1);
            result.Add(new DisciplineDefinition.DisciplineHistoryWrapper(108, start));
            start = start.AddDays(1);
            result.Add(new DisciplineDefinition.DisciplineHistoryWrapper(105, start));
            start = start.AddDays(1);
            result.Add(new DisciplineDefinition.DisciplineHistoryWrapper(107, start));
            start = start.AddDays(1);
            result.Add(new DisciplineDefinition.DisciplineHistoryWrapper(113, start));
            start = start.AddDays(1);
            result.Add(new DisciplineDefinition.DisciplineHistoryWrapper(119, start));
            start = start.AddDays(1);

            return result;
        }
        
        public override async void Show(object bindingContext)
        {
            base.Show(bindingContext);
            
            var screenFrame = ViewUtility.GetScreenFrame(DisciplineControl);

            // SwapPlaceholders binds tighter than +, so only the second literal has its {0}
            // replaced before the two strings are joined.
            await TutorialOverlay.ShowHighlight(
                screenFrame,
                new TooltipData(
                    screenFrame,
                    TooltipPosition.Bottom,
                    "A measure of your consistency and dedication." +
                    "\n\nEach habit done increases it by 1, each habit missed decreases it by 1. You start with {0} points.".SwapPlaceholders(AppMechanics.Instance.disciplineSettings.startDiscipline),
                    "This is your Discipline", true, 12
                ),
                OnShownDisciplineTooltip,
                true,
                true,  true, true, true, DisciplineControl.CornerRadius, false);
        }
        
        private async void OnShownDisciplineTooltip()
        {
            // Thickens both lines and adds a dash pattern of 20 on and 20 off with phase 50; the
            // dash is set only when Chart is a LineChart.
            DisciplineControl.GoalLineSize = 8;
            DisciplineControl.LineSize = 4;
            var pointLineChart = DisciplineControl.Chart as LineChart;
            if (pointLineChart != null) pointLineChart.DashEffect = SKPathEffect.CreateDash(new[] {20.0f, 20.0f}, 50.0f);
            DisciplineControl.Refresh(currentDisciplinePoints, disciplineChartData);
            
            // Measured after the redraw and used both as the highlight area and as the tooltip
            // anchor.
            var screenFrame = ViewUtility.GetScreenFrame(DisciplineControl);

            // Waits 200 ms before the second highlight opens.
            await Task.Delay(200);
            // Passing Next as the completion callback makes this tooltip the step's last action.
            await TutorialOverlay.ShowHighlight(
                screenFrame,
                new TooltipData(
                    screenFrame,
                    TooltipPosition.Bottom,
                    "Pace yourself! Most people give up on habits as they try to change too many things at once.\n\n" +
                    "On the other hand don't make a habit of ignoring habits.\n\n" +
                    "Weekly goals will keep you motivated while preventing you from burning out.".SwapPlaceholders(DisciplineModel.Instance.LastEntryPoints),
                    "and your Weekly goals", true, 12
                ),
                Next,
                true,
                true,  true, true, true, DisciplineControl.CornerRadius, false);
        }
    }
}
