/*
 * Draws a mood timeline for the chosen period and lets the user switch periods through tabs inside
 * an expander. Refresh is the central path: it keeps only the MoodsModel entries newer than the
 * period's start and turns them into per-bucket average ChartEntry points through
 * GenerateDefaultMoodEntries. It then feeds those points to a single LineChart that is created
 * once and reused, and passes the same filtered list to the counter view in the expander. Tab taps
 * change SelectedPeriod and call Refresh with animation. Expander taps only resync tab
 * highlighting and report the expanded state.
 */
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Components.Stats.Moods;
using QuoteTest.Components.Stats.Renderers;
using System;
using System.Collections.Generic;
using System.Linq;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Components.Utilities.Charts.Microcharts;
using QuoteTest.Scripts.Utilities.SkiaSharForms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Labels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LineChart = QuoteTest.Components.Utilities.Charts.Microcharts.LineChart;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using View = Xamarin.Forms.View;

namespace QuoteTest.Components.Stats
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodStatsPeriodControl
    {
        /// <summary>
        /// Default for MinEntries, so a week chart is padded up to seven points when it has fewer.
        /// </summary>
        private const int _maxEntriesFinite = 7;

        /// <summary>
        /// Created lazily on the first Refresh and kept afterwards; later refreshes only swap its
        /// Entries.
        /// </summary>
        private LineChart lineChart;

        /// <summary>
        /// Raised from Expander_OnTapped with the expander's IsExpanded value after each tap.
        /// </summary>
        public event EventHandler<bool> OnExpanded;
        public DisciplinePeriod SelectedPeriod { get; set; }
        public bool Expandable { get; set; } = true;
        /// <summary>
        /// Only the Week period pads up to this count; zero or less turns padding off.
        /// </summary>
        public int MinEntries { get; set; } = _maxEntriesFinite;

        public MoodStatsPeriodControl()
        {
            InitializeComponent();
        }

        public void Refresh(bool animate = false)
        {
            if (IsLocked())
            {
                LockedChartView.IsVisible = true;
                LockedChartView.LoadView();
                if (LockedChartView.Content is LockedChartView content)
                {
                    content.Reason = GoPremiumReason.MoodTimeline;
                    content.SetImage("mood_timeline_locked.png");
                    content.SetFormattedString("See **all** moods entries\n through time");
                }

                return;
            }

            // Clearing the selection before selecting keeps exactly the tabs matching
            // SelectedPeriod highlighted, even after the period changed.
            LockedChartView.IsVisible = false;
            LockedChartView.InputTransparent = true;
            DeselectAllTabs();
            Select(SelectedPeriod);

            List<MoodEntryWrapper> moodEntries = MoodsModel.Instance.MoodEntries;
            var color = ColorUtil.PrimaryColor;
            var now = TimeUtil.GetTodayMidnight();

            Expander.IsEnabled = true;
            ExpandIcon.IsVisible = Expandable;
            NotEnoughDataLabel.IsVisible = false;
            ChartView.IsVisible = true;

            PeriodLabel.Text = StatsUtil.GetStatPeriodTitle(SelectedPeriod);
            // The cutoff is measured from today's midnight, and the filter keeps entries at or
            // after it, so an entry exactly at the cutoff is included.
            DateTime from = DisciplineModel.GetPeriodOffset(now, SelectedPeriod);
            List<MoodEntryWrapper> entriesPeriodList = moodEntries.FindAll(m => m.CreatedTimestamp >= from);

            List<ChartEntry> entries = GenerateEntries(SelectedPeriod, color, entriesPeriodList, MinEntries);

            if (lineChart == null)
            {
                lineChart = CreateChart(ColorUtil.PrimaryVariant);
            }

            lineChart.Entries = entries;

            // On the first run the chart is attached to the view; on later runs the same chart
            // object already holds the new entries, so only a redraw is requested.
            if (ChartView.Chart != null)
            {
                ChartView.InvalidateSurface();
            }
            else
            {
                ChartView.Chart = lineChart;
            }

            // The counter view lives inside the expander's content and is looked up by name, so it
            // is skipped when that content or name is absent.
            TotalMoodCounterView counterView = Expander.Content?.FindByName<TotalMoodCounterView>("CounterView");
            if (counterView != null)
            {
                // When the counter has no mood children yet, a second resize is also queued on the
                // main thread with a 250 delay, in addition to the immediate one below.
                if (!counterView.HasMoodChildren)
                {
                    TaskUtil.InvokeOnMainThread(Expander.ForceUpdateSize, 250);
                }

                counterView.SetData(entriesPeriodList);

                Expander.ForceUpdateSize();
            }

            // The overlay is reset to fully visible at its origin and then slid right by its own
            // width over 1000 ms. This uncovers the redrawn chart beneath it.
            if (animate)
            {
                ChartOverlay.IsVisible = true;
                ChartOverlay.Opacity = 1;
                ChartOverlay.TranslationX = 0;
                ChartOverlay.TranslateTo(ChartOverlay.Width, 0, 1000, Easing.SinOut);
            }
        }

        private bool IsLocked()
        {
            return false;
        }


        private void SetNotEnoughData()
        {
            NotEnoughDataLabel.IsVisible = true;
            ChartView.IsVisible = false;
            NotEnoughDataLabel.Text = "Not enough data. Come back tomorrow to unlock it.";
            PeriodLabel.Text = "";
            Expander.IsEnabled = false;
            ExpandIcon.IsVisible = false;
        }

        /// <summary>
        /// Background and the area below the line share one color. Values are clamped to a 1 to 5
        /// scale, which matches how the padding points use 1 as the floor. Pixel sizes go through
        /// SkiaUtils.ToProperSize.
        /// </summary>
        private LineChart CreateChart(Color backgroundColor)
        {
            return new MoodAvgChart
            {
                NumOfPlaceHolderLines = 5,
                BelowBackgroundColor = backgroundColor,
                BackgroundColor = backgroundColor.ToSKColor(),
                Margin = SkiaUtils.ToProperSize(48.0f),
                PointMode = Components.Utilities.Charts.Microcharts.Constants.PointMode.Circle,
                PointSize = SkiaUtils.ToProperSize(30.0f),
                LineSize = SkiaUtils.ToProperSize(4.0f),
                MaxValue = 5,
                MinValue = 1,
                PointAreaAlpha = 255,
                ValueLabelTextSize = SkiaUtils.ToProperSize(35f),
                ValueLabelOrientation = Components.Utilities.Charts.Microcharts.Constants.Orientation.Horizontal,
                ValueLabelOption = Components.Utilities.Charts.Microcharts.Constants.ValueLabelOption.None,
                LegendOption = Components.Utilities.Charts.Microcharts.Constants.SeriesLegendOption.None,
                LabelOrientation = Components.Utilities.Charts.Microcharts.Constants.Orientation.Horizontal,
                Typeface = LabelUtils.LabelTypeface,
                ShowLabelsOnBottom = true,
                LabelColor = ColorUtil.DefaultBackgroundColor.ToSKColor(),
                LabelTextSize = SkiaUtils.ToProperSize(30f),
                ShowFirstPoint = false,
                ShowLastPoint = false,
                BottomMargin = SkiaUtils.ToProperSize(10),
                IgnoreBottomLabelsBoundSize = true
            };
        }

        /// <summary>
        /// The icon shows one of two glyphs depending on whether the expander is now expanded, and
        /// listeners receive that same state.
        /// </summary>
        private void Expander_OnTapped(object sender, EventArgs e)
        {
            DeselectAllTabs();
            Select(SelectedPeriod);
            ExpandIcon.Glyph = Expander.IsExpanded ? "\uF615" : "\uF616";
            OnExpanded?.Invoke(this, Expander.IsExpanded);
        }

        /// <summary>
        /// Returns null when the expander has no content; DeselectAllTabs and Select then do
        /// nothing.
        /// </summary>
        private Layout<View> GetPeriodTabsHolder()
        {
            if (Expander.Content != null)
            {
                return Expander.Content.FindByName<Layout<View>>("TabHolders");
            }

            return null;
        }

        private void DeselectAllTabs()
        {
            Layout<View> tabStackLayout = GetPeriodTabsHolder();
            if (tabStackLayout == null)
            {
                return;
            }

            foreach (View child in tabStackLayout.Children)
            {
                if (child is StatPeriodTabRenderer tabRenderer)
                {
                    tabRenderer.Deselect();
                }
            }
        }

        /// <summary>
        /// Every tab whose Period equals the argument is selected, so duplicates would all light
        /// up; non-tab children are ignored.
        /// </summary>
        private void Select(DisciplinePeriod disciplinePeriod)
        {
            Layout<View> tabStackLayout = GetPeriodTabsHolder();
            if (tabStackLayout == null)
            {
                return;
            }

            foreach (View child in tabStackLayout.Children)
            {
                if (child is StatPeriodTabRenderer tabRenderer)
                {
                    if (tabRenderer.Period == disciplinePeriod)
                    {
                        tabRenderer.Select();
                    }
                }
            }
        }

        /// <summary>
        /// Re-tapping the current tab does nothing, avoiding a needless redraw and animation.
        /// </summary>
        private void StatPeriodTabRenderer_OnTapped(object sender, StatPeriodTabRenderer e)
        {
            if (SelectedPeriod != e.Period)
            {
                SelectedPeriod = e.Period;
                Refresh(true);
            }
        }

        private static List<ChartEntry> GenerateEntries(DisciplinePeriod disciplinePeriod, Color color,
            List<MoodEntryWrapper> moodEntryWrappers, int minEntries)
        {
            return GenerateDefaultMoodEntries(disciplinePeriod, color, moodEntryWrappers, minEntries);
        }

        /// <summary>
        /// Each entry is bucketed by its date at zero time. For Year the key is moved with
        /// ForwardToDayOfMonth(…, 1), and for All it is moved to the start of its year. Every
        /// bucket becomes one point holding the average MoodRank. Points follow the dictionary's
        /// key order with no sort applied.
        /// </summary>
        private static List<ChartEntry> GenerateDefaultMoodEntries(DisciplinePeriod disciplinePeriod, Color color,
            List<MoodEntryWrapper> moodEntryWrappers, int minEntries)
        {
            List<ChartEntry> chartEntries = new List<ChartEntry>();
            Dictionary<DateTime, int> ranks = new Dictionary<DateTime, int>();
            Dictionary<DateTime, int> counters = new Dictionary<DateTime, int>();

            for (int i = 0; i < moodEntryWrappers.Count; i++)
            {
                MoodEntryWrapper entryWrapper = moodEntryWrappers[i];
                DateTime zeroDate = TimeUtil.GetDateZeroTime(entryWrapper.CreatedTimestamp);

                if (disciplinePeriod == DisciplinePeriod.Year)
                {
                    zeroDate = TimeUtil.ForwardToDayOfMonth(zeroDate, 1);
                }

                if (disciplinePeriod == DisciplinePeriod.All)
                {
                    zeroDate = TimeUtil.ForwardToStartOfYear(zeroDate);
                }

                // ranks and counters always gain the same key together, so every counter is at
                // least 1 and the later division never divides by zero.
                if (!ranks.ContainsKey(zeroDate))
                {
                    ranks.Add(zeroDate, 0);
                }

                if (!counters.ContainsKey(zeroDate))
                {
                    counters.Add(zeroDate, 0);
                }

                ranks[zeroDate] += entryWrapper.MoodRank;
                counters[zeroDate]++;
            }

            List<DateTime> keys = ranks.Keys.ToList();

            int j = 0;
            for (int i = 0; i < keys.Count; i++)
            {
                DateTime key = keys[i];
                // Day of month is the default label, used as is for Week and as the base for
                // Month.
                string label = key.Day.ToString();
                // For Month only keys 0, 4, 8 and so on keep a label, thinning a long axis; j
                // advances once per key, just like i.
                if (disciplinePeriod == DisciplinePeriod.Month)
                {
                    if (j % 4 != 0)
                    {
                        label = string.Empty;
                    }
                }
                if (disciplinePeriod == DisciplinePeriod.Year)
                {
                    // With fewer than 8 month buckets the full abbreviated month name is used;
                    // otherwise it is cut to two characters to fit.
                    label = keys.Count < 8 ? key.ToString("MMM") : key.ToString("MMM").Substring(0, 2);
                }
                if (disciplinePeriod == DisciplinePeriod.All)
                {
                    label = key.Year.ToString();
                }
                j++;

                // For example, ranks 5, 4 and 4 on one day give 13 / 3 = 4.333…, rounded to 4.33.
                chartEntries.Add(new ChartEntry
                {
                    Color = color,
                    LabelText = label,
                    Value = Math.Round(ranks[key] / (double)counters[key], 2)
                });
            }

            // Only Week is padded. Each missing slot gets a placeholder with Value 1 and Ignore
            // set, inserted at the front, so padding extends the timeline into the past.
            if (minEntries > 0 && chartEntries.Count < minEntries)
            {
                if (disciplinePeriod == DisciplinePeriod.Week)
                {
                    // Despite its name, this is the day before the earliest entry, or today's
                    // midnight when there are no entries.
                    DateTime latest = moodEntryWrappers.IsNullOrEmpty() ? 
                        TimeUtil.GetTodayMidnight() : moodEntryWrappers.Min(m => m.CreatedTimestamp).AddDays(-1);
                    
                    DateTime end = latest;
                    // For example, with 3 entries whose earliest is on the 10th and minEntries 7,
                    // four placeholders labeled 9, 8, 7 and 6 are inserted. Since each goes to
                    // index 0, the final order is 6, 7, 8, 9 and then the real points.
                    for (int i = chartEntries.Count; i < minEntries; i++)
                    {
                        chartEntries.InsertSafe(0,
                            new ChartEntry {Color = color, LabelText = end.Day.ToString(), Ignore = true, Value = 1});
                        end = end.AddDays(-1);
                    }
                }
            }

            return chartEntries;
        }
    }
}
