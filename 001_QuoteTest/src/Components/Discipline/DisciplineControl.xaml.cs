/*
 * Draws a history of discipline points as an animated line chart, with an optional dashed goal
 * series and an optional penalty series, next to the current score and its percentage change
 * against a reference date. Refresh is the entry point: it switches between the chart and the
 * empty state, has InitChart build one series per data list through CreateGoalSerie, and fills the
 * comparison text. Each CreateGoalSerie call folds its values into ChartMinValue and
 * ChartMaxValue, which InitChart then pads into the chart's bounds. Whether a chart already
 * existed decides between a full first reveal and a short slide over the newest segment. Theme
 * colours are reapplied while the control has a parent, and a tap opens a preview popup fed by
 * HistoryProvider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Charts.Microcharts;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Utilities.SkiaSharForms;
using QuoteTest.Scripts.Utilities.Themes;
using SkiaSharp.Views.Forms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DisciplineHistoryWrapper = QuoteTest.Scripts.Models.Discipline.DisciplineDefinition.DisciplineHistoryWrapper;

namespace QuoteTest.Components.Discipline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisciplineControl : ContentView
    {
        /// <summary>
        /// The default is read from the application resource "ReflectPrimaryVariant" when an
        /// instance first needs it, so that resource must exist before the control is used.
        /// </summary>
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
            nameof(LineColor), typeof(Color), typeof(DisciplineControl),
            propertyChanged: null,
            defaultBindingMode: BindingMode.OneWay,
            defaultValueCreator: (bindable) => (Color)Application.Current.Resources["ReflectPrimaryVariant"]);

        /// <summary>
        /// Waited only before the first reveal after construction or Reset, not on later refreshes.
        /// </summary>
        public int InitialDelayMillis { get; set; } = 500;

        /// <summary>
        /// Controls only the points label; the reference label always fades in.
        /// </summary>
        public bool EnabledFadeInOfPointLabels { get; set; } = true;

        /// <summary>
        /// Used only to fill the popup opened on tap.
        /// </summary>
        public DisciplineHistoryProvider HistoryProvider { get; set; } = new UserDisciplineHistoryProvider();

        public float LineSize { get; set; } = 10;

        public float GoalLineSize { get; set; } = 2;

        /// <summary>
        /// Picks both the date searched for in the history and the word shown in the comparison
        /// text.
        /// </summary>
        public DisciplinePeriod ReferencePeriod { get; set; }

        /// <summary>
        /// Holds float.MaxValue only until the first Refresh. After a Refresh with data it holds
        /// the unpadded largest plotted value, and after one without data it holds 0.
        /// </summary>
        public float ChartMaxValue { get; private set; } = float.MaxValue;

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        /// <summary>
        /// These pass-through properties read and write named elements from the XAML, which exist
        /// once InitializeComponent has run in the constructor.
        /// </summary>
        public float CornerRadius
        {
            get => MainFrame.CornerRadius;
            set => MainFrame.CornerRadius = value;
        }

        public bool HasShadow
        {
            get => MainFrame.HasShadow;
            set => MainFrame.HasShadow = value;
        }

        public Color BorderColor
        {
            get => MainFrame.BorderColor;
            set => MainFrame.BorderColor = value;
        }

        public LayoutOptions DisciplinePointsVerticalOptions
        {
            get => CurrentDisciplinePoints.VerticalOptions;
            set => CurrentDisciplinePoints.VerticalOptions = value;
        }

        public LayoutOptions DisciplinePointsHorizontalOptions
        {
            get => CurrentDisciplinePoints.HorizontalOptions;
            set => CurrentDisciplinePoints.HorizontalOptions = value;
        }

        public double DisciplineLabelFontSize
        {
            get => CurrentDisciplinePoints.FontSize;
            set => CurrentDisciplinePoints.FontSize = value;
        }

        public LayoutOptions ReferenceLabelVerticalOptions
        {
            get => ReferenceLabel.VerticalOptions;
            set => ReferenceLabel.VerticalOptions = value;
        }

        public LayoutOptions ReferenceLabelHorizontalOptions
        {
            get => ReferenceLabel.HorizontalOptions;
            set => ReferenceLabel.HorizontalOptions = value;
        }

        public double ReferenceLabelTranslationY
        {
            get => ReferenceLabel.TranslationY;
            set => ReferenceLabel.TranslationY = value;
        }

        public bool LegendVisible
        {
            get => LegendHolder.IsVisible;
            set => LegendHolder.IsVisible = value;
        }

        public bool LegendIconVisible
        {
            get => LegendIcon.IsVisible;
            set => LegendIcon.IsVisible = value;
        }

        public string LegendName
        {
            get => LegendLabel.Text;
            set => LegendLabel.Text = value;
        }

        public Thickness ChartMargin
        {
            get => ChartHolder.Margin;
            set => ChartHolder.Margin = value;
        }

        /// <summary>
        /// When set and penalty data exists, a penalty series is drawn and the lower chart bound
        /// changes, as set in InitChart.
        /// </summary>
        public bool ShowTrueDiscipline { get; set; }

        public float ChartMinValue { get; private set; }

        public QuoteTest.Components.Utilities.Charts.Microcharts.Chart Chart => ChartView.Chart;

        public DisciplineControl()
        {
            InitializeComponent();
        }

        ~DisciplineControl()
        {
            ThemeManager.Instance.OnChanged -= OnThemeChanged;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Follows theme changes only while attached, so the shared ThemeManager holds no
            // discarded control; a theme changed meanwhile is applied on attach.
            ThemeManager.Instance.OnChanged -= OnThemeChanged;
            if (Parent != null)
            {
                ThemeManager.Instance.OnChanged += OnThemeChanged;
                OnThemeChanged();
            }
        }

        /// <summary>
        /// With no chart, the next Refresh counts as initial, so it gets the delayed full reveal,
        /// and theme changes are ignored until then.
        /// </summary>
        public void Reset()
        {
            ChartView.Chart = null;
        }

        public void Refresh(int currentDisciplinePoints, DisciplineChartData disciplineChartData)
        {
            // Read before anything is drawn, because InitChart always replaces the chart.
            bool initial = ChartView.Chart == null;

            ChartMinValue = 0;
            ChartMaxValue = 0;

            CurrentDisciplinePoints.Text = currentDisciplinePoints.ToString();
            var hasData = !disciplineChartData.historyWrappers.IsNullOrEmpty();
            BottomOverlay.IsVisible = hasData;
            EmptyChartLabel.IsVisible = !hasData;
            ChartOverlay.IsVisible = hasData;
            // Without history the old chart object stays in place, and the bounds stay at 0.
            if (!hasData)
                return;

            // A copy, so the caller's list stays unchanged and InitPrevWeekStat still compares
            // against the stored history without today's entry.
            var plottedHistory = new List<DisciplineHistoryWrapper>(disciplineChartData.historyWrappers);
            plottedHistory.Add(new DisciplineHistoryWrapper(currentDisciplinePoints, TimeUtil.GetTodayMidnight()));

            InitChart(disciplineChartData, plottedHistory);
            InitPrevWeekStat(currentDisciplinePoints, disciplineChartData.historyWrappers);

            if (initial)
            {
                // First draw: the overlay starts at offset 0 and slides its full width.
                ChartOverlay.TranslationX = 0;
                ChartOverlay.IsVisible = true;
                AnimateChart(true);
            }
            else
            {
                ChartOverlay.IsVisible = true;
                // Later draws slide only across the newest point. With 7 history entries and no
                // goal, offset 1 gives TranslationX = Width·6/7. With 10 goal entries the x axis
                // spans 10 slots, so offset 1+10−7 = 4 gives Width·6/10.
                var count = disciplineChartData.historyWrappers.Count;
                int offset = 1;
                if (!disciplineChartData.goalTarget.IsNullOrEmpty())
                {
                    count = disciplineChartData.goalTarget.Count;
                    offset = offset + count - disciplineChartData.historyWrappers.Count;
                }

                ChartOverlay.TranslationX = ChartOverlay.Width - ChartOverlay.Width * offset / count;
                // Not awaited, so Refresh returns while the slide is still running.
                AnimateChart(false);
            }
        }

        private async Task AnimateChart(bool initial)
        {
            // Labels are hidden first and faded back in only after the slide completes.
            if (EnabledFadeInOfPointLabels)
                CurrentDisciplinePoints.Opacity = 0;
            ReferenceLabel.Opacity = 0;

            if (initial)
                await Task.Delay(InitialDelayMillis);

            await ChartOverlay.TranslateTo(ChartOverlay.Width, 0, 1000, Easing.SinOut);

            // The two fades are not awaited, so they run at the same time.
            if (EnabledFadeInOfPointLabels)
                CurrentDisciplinePoints.FadeTo(1, 400);
            ReferenceLabel.FadeTo(1, 400);
        }

        private void InitPrevWeekStat(int currentDiscipline, List<DisciplineHistoryWrapper> history)
        {
            var referencePeriod = DisciplineModel.GetPeriodOffset(TimeUtil.GetTodayMidnight(), ReferencePeriod);
            // Needs an entry whose Date equals the reference date exactly; no nearby date is
            // accepted.
            DisciplineHistoryWrapper weekBeforeData = history.Find((h) => h.Date.Equals(referencePeriod));

            bool defaultDate = false;
            if (weekBeforeData == null)
            {
                defaultDate = true;
                // Falls back to the first stored entry. The history is non-empty here because
                // Refresh returns early otherwise.
                weekBeforeData = history[0];
            }

            // Clamped to at least 1 only to avoid dividing by zero. The comparisons below use the
            // raw value: from 0 to 5 points shows "+400.0%" (5/1·100−100), and from 0 to 0 shows
            // "+0%".
            int points = Math.Max(1, weekBeforeData.Points);
            var perc = currentDiscipline / (double)points * 100;
            // Example: 120 points against 100 gives perc 120, shown as "+20.0%". 80 against 100
            // gives "-20.0%". N1 with the invariant culture always uses one decimal and a dot.
            if (currentDiscipline > weekBeforeData.Points)
            {
                var overPerc = perc - 100.0;
                PercentageSpan.Text = "+" + overPerc.ToString("N1", CultureInfo.InvariantCulture) + "%";
                PercentageSpan.SetDynamicResource(Label.TextColorProperty, "ReflectSecondaryColor");
            }
            else if (currentDiscipline < weekBeforeData.Points)
            {
                var underPerc = 100.0 - perc;
                PercentageSpan.Text = "-" + underPerc.ToString("N1", CultureInfo.InvariantCulture) + "%";
                PercentageSpan.SetDynamicResource(Label.TextColorProperty, "ReflectAlertColor");
            }
            else
            {
                PercentageSpan.Text = "+0%";
                PercentageSpan.SetDynamicResource(Label.TextColorProperty, "ReflectSecondaryColor");
            }

            if (!defaultDate)
                ReferencePeriodSpan.Text = " since last {0}".SwapPlaceholders(ReferencePeriod.ToString().ToLowerInvariant());
            else
                ReferencePeriodSpan.Text = " since you started";
        }

        private void OnThemeChanged()
        {
            // Nothing is drawn yet, so the colours are picked up when the next chart is built.
            if (ChartView.Chart == null)
                return;

            var lineChart = ChartView.Chart as LineChart;
            if (lineChart != null)
                lineChart.BelowBackgroundColor = (Color)Application.Current.Resources["GrayBackgroundColor"];

            ChartView.Chart.BackgroundColor = ((Color)Application.Current.Resources["MainAppBackground"]).ToSKColor();
            // Forces a repaint so the new colours show without waiting for new data.
            ChartView.InvalidateSurface();
        }

        private void InitChart(DisciplineChartData chartData, List<DisciplineHistoryWrapper> historyWrappers)
        {
            var series = new List<QuoteTest.Components.Utilities.Charts.Microcharts.ChartSerie>();

            // Set to the opposite extremes so the first value seen by CreateGoalSerie replaces
            // them. After all calls they span every series: goal, penalty and history.
            ChartMinValue = float.MaxValue;
            ChartMaxValue = float.MinValue;
            if (!chartData.goalTarget.IsNullOrEmpty())
            {
                series.Add(CreateGoalSerie(chartData.goalTarget, (Color)Application.Current.Resources["DisciplineGoalColor"],
                    chartData.ShowOnlyFirstAndLast, GoalLineSize, useDashEffect: true,
                    showOnlyCheckPoints: true, lineMode: chartData.targetLineMode));
            }

            if (ShowTrueDiscipline)
            {
                if (!chartData.penaltyTarget.IsNullOrEmpty())
                {
                    var penaltySerie = CreateGoalSerie(chartData.penaltyTarget,
                        (Color)Application.Current.Resources["ReflectQuadroColor"], false,
                        SkiaUtils.ToProperSize(LineSize), false, false);

                    penaltySerie.DrawLineAreaProjection = true;
                    series.Add(penaltySerie);
                }
            }

            // The history series is added last.
            var ds = CreateGoalSerie(historyWrappers, LineColor, false, SkiaUtils.ToProperSize(LineSize),  false, false);
            ds.DrawLineAreaProjection = true;
            series.Add(ds);

            //Set min and max for chart
            var diff = ChartMaxValue - ChartMinValue;

            // Default lower bound is min − 1.1·diff. Example: range 100..120 gives 78..122.
            var minPadding = ChartMinValue - 1.1f * diff;

            // If that would fall below zero, the bound is pulled to 5% of the minimum. Range
            // 10..50 gives 0.5..58, because diff becomes 80 and adds 8 on top. Range 0..30 gives
            // −1..33.2, because diff grows by 2 to 32.
            if (minPadding < 0)
            {
                minPadding = ChartMinValue * 0.05f;
                if (minPadding == 0)
                {
                    minPadding = -1.0f;
                    diff += 2.0f;
                }
                else
                {
                    diff = 80f;
                }
            }

            if (ShowTrueDiscipline)
            {
                if (!chartData.penaltyTarget.IsNullOrEmpty())
                {
                    // With penalty data shown, the lower bound is always 5% under the lowest
                    // plotted value, overriding the rules above.
                    minPadding = 0.95f * ChartMinValue;
                }
            }
            ChartView.Chart = new LineChart()
            {
                MinValue = minPadding,
                MaxValue = ChartMaxValue + 0.1f * diff,
                LineSize = SkiaUtils.ToProperSize(10),
                Series = series,
                BackgroundColor = ((Color)Application.Current.Resources["MainAppBackground"]).ToSKColor(),
                BelowBackgroundColor = (Color)Application.Current.Resources["GrayBackgroundColor"],
                BottomGraphAreaMargin = 50,
                PointMode = QuoteTest.Components.Utilities.Charts.Microcharts.Constants.PointMode.None,
            };
        }

        /// <summary>
        /// Besides building the series, this widens ChartMinValue and ChartMaxValue as a side
        /// effect, so it must run only from InitChart after they are reset. An empty list adds no
        /// entries and leaves them unchanged.
        /// </summary>
        private QuoteTest.Components.Utilities.Charts.Microcharts.ChartSerie CreateGoalSerie(List<DisciplineHistoryWrapper> wrappers, Color chartColor, bool onlyFirstAndLast, float lineSize,
                                                                         bool useDashEffect, bool showOnlyCheckPoints,
                                                                         Utilities.Charts.Microcharts.Constants.LineMode? lineMode = null)
        {
            var entries = new List<QuoteTest.Components.Utilities.Charts.ChartEntry>();
            for (var i = 0; i < wrappers.Count; i++)
            {
                var wrapper = wrappers[i];

                entries.Add(new QuoteTest.Components.Utilities.Charts.ChartEntry()
                {
                    Color = chartColor,
                    Value = wrapper.Points,
                    IsCheckPoint = wrapper.IsCheckpoint
                });

                ChartMinValue = Math.Min(ChartMinValue, wrapper.Points);
                ChartMaxValue = Math.Max(ChartMaxValue, wrapper.Points);
            }

            return new QuoteTest.Components.Utilities.Charts.Microcharts.ChartSerie()
            {
                Color = chartColor.ToSKColor(),
                Entries = entries,
                OnlyFirstAndLast = onlyFirstAndLast,
                LineMode = lineMode ?? QuoteTest.Components.Utilities.Charts.Microcharts.Constants.LineMode.Straight,
                LineSize = lineSize,
                UseDashEffect = useDashEffect,
                ShowOnlyCheckpoints = showOnlyCheckPoints,
            };
        }

        private async void OnTapped(object sender, EventArgs e)
        {
            // Taps are ignored while the control is disabled.
            if (!IsEnabled)
                return;

            await DisciplinePreviewPopup.Show(HistoryProvider);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Copies LineColor to the points label only when it changes through the bindable
            // property.
            if (LineColorProperty.PropertyName.Equals(propertyName))
                CurrentDisciplinePoints.TextColor = LineColor;
        }
    }
}
