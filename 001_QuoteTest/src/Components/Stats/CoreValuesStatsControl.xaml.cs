/*
 * Draws a line chart of core-value check-ins for a selectable period. Non-premium users see a
 * locked placeholder instead, and accounts that are too new see a "not enough data" message.
 * Refresh checks premium status and account age, then works out the start date from the period and
 * the habit creation date. It awaits per-value data, turns each value into a colored series and
 * reuses one chart across refreshes. Tapping a tab changes SelectedPeriod and starts an animated
 * Refresh, while tapping the expander re-syncs the tab selection and the legend.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Xamarin.CommunityToolkit.Effects;
using SkiaSharp.Views.Forms;
using System;
using AiForms.Layouts;
using System.Collections.Generic;
using Newtonsoft.Json;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Components.Stats.CoreValues;
using QuoteTest.Components.Stats.Moods;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Components.Utilities.Charts.Microcharts;
using QuoteTest.Components.Utilities.Image;
using QuoteTest.Components.Utilities.Labels;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.SkiaSharForms;
using Sharpnado.Presentation.Forms.CustomViews;
using QuoteTest.Components.Utilities.Charts.Microcharts.Constants;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace QuoteTest.Components.Stats
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoreValuesStatsControl : ContentView
    {
        /// <summary>
        /// Created on the first full refresh and kept; later refreshes only swap its Series.
        /// </summary>
        LineChart lineChart;

        /// <summary>
        /// Raised on each expander tap with the expander's new IsExpanded state.
        /// </summary>
        public event EventHandler<bool> OnExpanded;

        public DisciplinePeriod SelectedPeriod { get; set; } = DisciplinePeriod.TwoWeeks;

        /// <summary>
        /// Whole days since registration needed before the chart is shown.
        /// </summary>
        public int MinDaysForChart = 3;

        List<string> legendList = new List<string>();

        public CoreValuesStatsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The async void method can't be awaited, so a caller gets control back at the first await
        /// while loading continues. Non-premium users get the locked view set up, and the method
        /// returns before any data is loaded.
        /// </summary>
        public async void Refresh(bool animate = false)
        {
            if (!UserModel.Instance.FeatureStatus.premium)
            {
                LockedChartView.IsVisible = true;
                LockedChartView.LoadView();

                var lockedChartView = LockedChartView.Content as LockedChartView;
                if (lockedChartView != null)
                {
                    lockedChartView.Reason = GoPremiumReason.CoreValuesTimeline;
                    lockedChartView.SetImage("core_values_timeline_locked.png");
                    lockedChartView.SetFormattedString("Find how you lived\n your core values through **time**.");
                }
                return;
            }
            else
            {
                LockedChartView.IsVisible = false;
                LockedChartView.InputTransparent = true;
            }

            // Only todayMidnight is set here; from is assigned on the next line.
            DateTime from, todayMidnight = TimeUtil.GetTodayMidnight();

            from = DisciplineModel.GetPeriodOffset(todayMidnight, SelectedPeriod);

            // For example, registration two midnights ago gives 2, which is less than 3, so
            // SetNoData(1) shows "1 more day".
            int appUsageDays = (int)(todayMidnight - LoginModel.Instance.RegistrationDateMidnight).TotalDays;
            if (appUsageDays < MinDaysForChart)
            {
                SetNoData(MinDaysForChart - appUsageDays);
                return;
            }
            // If the date from HabitModel is later than the period start, the chart starts there
            // instead. For example, a two-week period with that date five days ago only covers the
            // last five days.
            DateTime lastHabitCreation = TimeUtil.GetDateZeroTime(HabitModel.Instance.GetOldestHabitCreationDate);
            if (lastHabitCreation > from)
                from = lastHabitCreation;

            // Undoes the changes SetNoData may have made on an earlier refresh.
            Expander.IsEnabled = true;
            NotEnoughLabel.IsVisible = false;
            ChartView.IsVisible = true;
            ExpandIcon.IsVisible = true;

            DeselectAllTabs();
            Select(SelectedPeriod);
            PeriodLabel.Text = StatsUtil.GetStatPeriodTitle(SelectedPeriod);

            // The period is captured before the await. If a tab tap changes SelectedPeriod
            // meanwhile, this result is stale and is dropped so the newer refresh wins.
            var period = SelectedPeriod;
            var data = await CoreValueDataProvider.GetDataForPeriod(period, from);
            if (period != SelectedPeriod)
                return;

            List<ChartSerie> chartSeries = new List<ChartSerie>();
            foreach (var kvp in data)
            {
                // Each series color comes from an application resource named by the value's
                // colorKey.
                var masterValueData = AppMechanics.Instance.coreValueGraphData.GetMasterValueData(kvp.Key);
                var color = (Color)Application.Current.Resources[masterValueData.colorKey];

                var cs = new ChartSerie()
                {
                    Name = kvp.Key,
                    Entries = GetEntries(kvp.Value, period, color),
                    Color = color.ToSKColor(),
                };
                chartSeries.Add(cs);
            }

            if (lineChart == null)
                lineChart = CreateChart(ColorUtil.PrimaryColor);

            lineChart.Series = chartSeries;

            // Once the chart is attached, the same lineChart instance is already shown, so a
            // redraw is enough.
            if (ChartView.Chart != null)
            {
                ChartView.InvalidateSurface();
            }
            else
            {
                ChartView.Chart = lineChart;
            }

            UpdateLegendsList();

            // The overlay is reset to cover the chart and then slid right by its own width over
            // 1000 ms, revealing the chart. The slide is not awaited.
            if (animate)
            {
                ChartOverlay.IsVisible = true;
                ChartOverlay.Opacity = 1;
                ChartOverlay.TranslationX = 0;

                ChartOverlay.TranslateTo(ChartOverlay.Width, 0, 1000, Easing.SinOut);
            }
        }

        /// <summary>
        /// Disables the expander and hides the chart; Refresh turns these back on when data is
        /// available.
        /// </summary>
        void SetNoData(int daysMissing)
        {
            Expander.IsEnabled = false;
            ExpandIcon.IsVisible = false;

            ChartView.IsVisible = false;
            NotEnoughLabel.IsVisible = true;

            // For example, daysMissing 1 gives "1 more day", and 3 gives "3 more days".
            string days = "1 more day";
            if (daysMissing > 1)
                days = daysMissing + " more days";

            NotEnoughLabel.Text = $"Not enough data to show the chart.\nPractice your habits for {days} to unlock it.";

            PeriodLabel.Text = "";
        }

        /// <summary>
        /// The tab holder lives inside the expander content and is found by name, so this is null
        /// while that content is null.
        /// </summary>
        Layout<View> GetPeriodTabsHolder()
        {
            if (Expander.Content != null)
                return (Layout<View>)Expander.Content.FindByName("TabHolders");
            return null;
        }

        /// <summary>
        /// Clearing every tab before Select leaves selected only the tabs whose Period matches.
        /// </summary>
        void DeselectAllTabs()
        {
            var tabHolders = GetPeriodTabsHolder();
            if (tabHolders == null)
                return;

            foreach (var child in tabHolders.Children)
            {
                if (child is StatPeriodTabRenderer tab)
                    tab.Deselect();
            }
        }

        /// <summary>
        /// Sizes go through SkiaUtils.ToProperSize. The same color fills both the chart background
        /// and the area below the lines.
        /// </summary>
        LineChart CreateChart(Color backgroundColor)
        {
            LineChart chart = new MoodAvgChart()
            {
                NumOfPlaceHolderLines = 3,

                LineSize = 4,
                BelowBackgroundColor = backgroundColor,
                BackgroundColor = backgroundColor.ToSKColor(),
                BottomGraphAreaMargin = SkiaUtils.ToProperSize(10),

                ValueLabelTextSize = SkiaUtils.ToProperSize(35),
                PointMode = PointMode.Circle,
                LabelTextSize = SkiaUtils.ToProperSize(30),
                LegendOption = SeriesLegendOption.None,
                Typeface = LabelUtils.LabelTypeface,
                ValueLabelOption = ValueLabelOption.None,
                LabelOrientation = Orientation.Horizontal,
                LabelColor = ColorUtil.DefaultBackgroundColor.ToSKColor(),
                PointSize = SkiaUtils.ToProperSize(30),
                Margin = SkiaUtils.ToProperSize(30),
                BottomMargin = SkiaUtils.ToProperSize(0),
                PointAreaAlpha = 255,
                ShowFirstPoint = false,
                ShowLastPoint = false,
                ShowLabelsOnBottom = true,
                BottomLabelOffset = SkiaUtils.ToProperSize(20),
                DrawAllValueLabels = false,
            };
            return chart;
        }

        void Select(DisciplinePeriod disciplinePeriod)
        {
            var tabHolders = GetPeriodTabsHolder();
            if (tabHolders == null)
                return;

            foreach (var child in tabHolders.Children)
            {
                if (child is StatPeriodTabRenderer tab)
                {
                    if (tab.Period == disciplinePeriod)
                        tab.Select();
                }
            }
        }

        /// <summary>
        /// Tapping the tab that is already selected does nothing, so no redundant refresh runs.
        /// </summary>
        void StatPeriodTabRenderer_OnTapped(object sender, StatPeriodTabRenderer e)
        {
            if (SelectedPeriod != e.Period)
            {
                SelectedPeriod = e.Period;
                Refresh(true);
            }
        }

        /// <summary>
        /// Selection is reapplied on every tap because the tabs sit inside the expander content.
        /// The legend is rebuilt only when the tap leaves the expander open.
        /// </summary>
        void Expander_OnTapped(object sender, EventArgs e)
        {
            DeselectAllTabs();
            Select(SelectedPeriod);

            if (Expander.IsExpanded)
                UpdateLegendsList();

            // One of two icon glyphs is picked from the new expanded state.
            ExpandIcon.Glyph = Expander.IsExpanded ? "\uF615" : "\uF616";

            OnExpanded?.Invoke(this, Expander.IsExpanded);
        }

        /// <summary>
        /// Legend names are the chart's series names in series order. The method silently does
        /// nothing if the content, the chart or the legend layout is missing.
        /// </summary>
        void UpdateLegendsList()
        {
            if (Expander.Content == null)
                return;

            if (lineChart == null)
                return;

            var list = (RepeatableWrapLayout)Expander.Content.FindByName("LegendList");
            if (list == null)
                return;

            // A new list instance is filled on each refresh, so ItemsSource sees a changed
            // reference.
            legendList = new List<string>();

            foreach (var serie in lineChart.Series)
                legendList.Add(serie.Name);

            // The expander is resized right away for the new legend items.
            Expander.ForceUpdateSize();

            // On the first fill, ItemsSource is still null, so a second resize is also queued
            // through TaskUtil.InvokeOnMainThread with a 300 argument to catch the layout of the
            // new items.
            if (list.ItemsSource == null)
            {
                TaskUtil.InvokeOnMainThread(() =>
                {
                    Expander.ForceUpdateSize();
                },
                300);
            }

            list.ItemsSource = legendList;
        }

        /// <summary>
        /// Week and TwoWeeks give one entry per day, labeled with the day of the month. Month sums
        /// by week, and Year sums by month. Any other period falls through to the same per-day
        /// mapping.
        /// </summary>
        static List<ChartEntry> GetEntries(CoreValueData coreValueData, DisciplinePeriod disciplinePeriod, Color color)
        {
            switch (disciplinePeriod)
            {
                case DisciplinePeriod.Week:
                case DisciplinePeriod.TwoWeeks:
                    var weekData = coreValueData.GetStatsSorted();
                    return weekData.ConvertAll((d) =>
                    {
                        return new ChartEntry()
                        {
                            Value = d.Checkins,
                            Color = color,
                            LabelText = d.DateTime.Day.ToString(),
                        };

                    });

                case DisciplinePeriod.Month:
                    return GetMonthEntries(coreValueData, color);

                case DisciplinePeriod.Year:
                    return GetYearlyEntries(coreValueData, color);
            }

            var data = coreValueData.GetStatsSorted();
            return data.ConvertAll((d) =>
            {
                return new ChartEntry()
                {
                    Value = d.Checkins,
                    Color = color,
                    LabelText = d.DateTime.Day.ToString(),
                };

            });
        }

        /// <summary>
        /// Days are grouped under the Monday returned by ForwardToDayOfWeek and their Checkins are
        /// summed. Labels count the sorted groups, not calendar weeks. For example, days spread
        /// over three Monday keys become W1, W2 and W3.
        /// </summary>
        static List<ChartEntry> GetMonthEntries(CoreValueData coreValueData, Color color)
        {
            Dictionary<DateTime, ChartEntry> dic = new Dictionary<DateTime, ChartEntry> ();

            foreach (var data in coreValueData.GetStatsSorted())
            {
                DateTime mondayKey = data.DateTime.ForwardToDayOfWeek(DayOfWeek.Monday);
                if (!dic.ContainsKey(mondayKey))
                {
                    // A group starts at zero the first time its key is seen.
                    dic.Add(mondayKey, new ChartEntry () { Value = 0, Color = color });
                }
                // The dictionary holds the entry object itself, so adding here updates the entry
                // that is later returned.
                dic[mondayKey].Value += data.Checkins;
            }

            var keys = dic.Keys.ToList();
            keys.Sort();

            List<ChartEntry> entries = new List<ChartEntry>();

            for (int i = 0; i < keys.Count; i++)
            {
                var date = keys[i];
                var entry = dic[date];
                entry.LabelText = "W" + (i + 1);
                entries.Add(entry);
            }
            return entries;
        }

        /// <summary>
        /// Days are grouped under the date from ForwardToDayOfMonth(1) and their Checkins are
        /// summed into one entry per key. The variable name mondayKey is reused here even though
        /// the key is month-based.
        /// </summary>
        static List<ChartEntry> GetYearlyEntries(CoreValueData coreValueData, Color color)
        {
            Dictionary<DateTime, ChartEntry> dic = new Dictionary<DateTime, ChartEntry> ();

            foreach (var data in coreValueData.GetStatsSorted())
            {
                DateTime mondayKey = data.DateTime.ForwardToDayOfMonth(1);
                if (!dic.ContainsKey(mondayKey))
                {
                    dic.Add(mondayKey, new ChartEntry () { Value = 0, Color = color });
                }
                dic[mondayKey].Value += data.Checkins;
            }

            var keys = dic.Keys.ToList();
            keys.Sort();

            List<ChartEntry> entries = new List<ChartEntry>();

            for (int i = 0; i < keys.Count; i++)
            {
                var date = keys[i];
                var entry = dic[date];

                // With fewer than 8 months, labels use the full abbreviated month name. Otherwise
                // only its first two characters are used to save space; for example, with 12
                // months and an English culture, "Jan" becomes "Ja".
                entry.LabelText = keys.Count < 8 ? date.ToString("MMM") : date.ToString("MMM").Substring(0, 2);
                entries.Add(entry);
            }
            return entries;
        }
    }
}
