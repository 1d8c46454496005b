/*
 * Ranks core values by the average mood logged on days when each value was practiced, or on days
 * when it was not, over the selected period, and draws one bar per value. RefreshInternal shows a
 * premium teaser for non-premium users and stops there. Otherwise it groups mood entries by day,
 * awaits per-value stats, averages the daily mood over the matching days, drops values without a
 * result and renders the bars sorted from highest to lowest. SelectedPeriod is state shared by the
 * period tabs, the refresh logic and the expander handler. A result that arrives after the period
 * has changed is discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Components.Stats.CoreValues;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Sharpnado.TaskLoaderView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Stats
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoreValuesAvgMoodChartView : ContentView, IRefreshableRenderer
    {
        /// <summary>
        /// Changes are copied to MainFrame in OnPropertyChanged, not through a XAML binding.
        /// </summary>
        public static readonly BindableProperty FrameBackgroundColorProperty =
            BindableProperty.Create(nameof(FrameBackgroundColor), typeof(Color), typeof(CoreValuesAvgMoodChartView), null, BindingMode.TwoWay);

        public Color FrameBackgroundColor
        {
            get => (Color) GetValue(FrameBackgroundColorProperty);
            set => SetValue(FrameBackgroundColorProperty, value);
        }

        public string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        /// <summary>
        /// Raised from Expander_OnTapped with the expander's state after the tap.
        /// </summary>
        public event EventHandler<bool> OnExpanded;

        /// <summary>
        /// Chooses which days count for each value: days with check-ins (CoreValueDone) or days
        /// without any (CoreValueNotDone).
        /// </summary>
        public AvgMoodType MoodType { get; set; }

        public DisciplinePeriod SelectedPeriod { get; set; } = DisciplinePeriod.Month;

        public CoreValuesAvgMoodChartView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            
            if (FrameBackgroundColorProperty.PropertyName.Equals(propertyName))
            {
                MainFrame.BackgroundColor = FrameBackgroundColor;
            }
        }

        public void Refresh()
        {
            RefreshInternal();
        }
        
        /// <summary>
        /// The method is async void, so callers cannot await it. animate is true only when the
        /// refresh comes from a period tab tap.
        /// </summary>
        private async void RefreshInternal(bool animate = false)
        {
            // For non-premium users, only the locked view is shown, with an image and text chosen
            // by MoodType. Bars are not rebuilt.
            if (!UserModel.Instance.FeatureStatus.premium)
            {
                LockedChartView.IsVisible = true;
                LockedChartView.LoadView();
                if (LockedChartView.Content is LockedChartView view)
                {
                    view.SetImage(MoodType == AvgMoodType.CoreValueDone 
                        ? "mood_values_done_locked.png"
                        : "mood_values_not_done_locked.png");
                    
                    if (MoodType == AvgMoodType.CoreValueDone)
                    {
                        view.Reason = GoPremiumReason.StatCoreValueAvgMoodDone;
                        view.SetFormattedString("Understand how your Core Values\nare **connected** to your mood");
                    }
                    else
                    {
                        view.Reason = GoPremiumReason.StatCoreValueAvgMoodSkipped;
                        view.SetFormattedString("Discover **impact** on your mood\nwhen Core Value is not practiced");
                    }
                }
                return;
            }

            // The locked view is hidden and set to ignore input, so it does not sit over the bars.
            LockedChartView.IsVisible = false;
            LockedChartView.InputTransparent = true;
            DeselectAllTabs();
            Select(SelectedPeriod);

            var todayMidnight = TimeUtil.GetTodayMidnight();
            // offset is the earliest day included in the selected period.
            var offset = DisciplineModel.GetPeriodOffset(todayMidnight, SelectedPeriod);
            
            // In not-done mode the cutoff moves back one day, so mood entries from today are
            // skipped.
            if (MoodType == AvgMoodType.CoreValueNotDone)
            {
                todayMidnight = todayMidnight.AddDays(-1);
            }

            var moodEntries = MoodsModel.Instance.MoodEntries;
            var moodEntriesPerDate = new Dictionary<DateTime, MoodStatEntry>();

            PeriodLabel.Text = StatsUtil.GetStatPeriodTitle(SelectedPeriod);
            
            // The loop walks from the newest entry and breaks at the first day before offset. This
            // relies on MoodEntries being in ascending time order.
            for (var i = moodEntries.Count - 1; i >= 0; i--)
            {
                var moodEntry = moodEntries[i];
                var timestamp = TimeUtil.GetDateZeroTime(moodEntry.CreatedTimestamp);
                
                if (timestamp > todayMidnight) continue;
                if (timestamp < offset) break;
                
                // Each day keeps one MoodStatEntry, which collects every mood rank from that day.
                // Its AvgScore is read later.
                var entry = moodEntriesPerDate.GetValue(timestamp);
                
                if (entry == null)
                {
                    entry = new MoodStatEntry(timestamp);
                    moodEntriesPerDate.AddOrOverwrite(timestamp, entry);
                }
                
                entry.AddScore(moodEntry.MoodRank);
            }
            
            var period = SelectedPeriod;
            var result = await CoreValueDataProvider.GetDataForPeriod(period);
            // If another tab was tapped during the await, a newer refresh owns the view, so this
            // result is dropped.
            if (period != SelectedPeriod)
                return;
            var data = result.Values.ToList();

            foreach (var value in data)
            {
                double total = 0;
                var count = 0;
                
                // A value's score is the mean of the daily averages over its matching days.
                // Example: matching days average 3.0 and 4.5, so total is 7.5, count is 2 and the
                // score is 3.75.
                foreach (var stat in value.GetStatsSorted())
                {
                    if (MoodType == AvgMoodType.CoreValueDone && stat.Checkins == 0)
                    {
                        continue;
                    }
                    
                    if (MoodType == AvgMoodType.CoreValueNotDone && stat.Checkins > 0)
                    {
                        continue;
                    }
                    
                    if (moodEntriesPerDate.ContainsKey(stat.DateTime))
                    {
                        var entry = moodEntriesPerDate[stat.DateTime];
                        total += entry.AvgScore;
                        count++;
                    }
                }

                // Scores are rounded to two decimals. A value with no matching mood days gets 0.
                if (count > 0)
                {
                    value.UpdateTotalScore(Math.Round(total / count, 2));
                }
                else
                {
                    value.UpdateTotalScore(0);
                }
            }

            // Values scored 0 are removed, whether they had no matching days or a real average of
            // 0.
            data.RemoveAll(c => c.TotalScore == 0);
            
            BarHolders.Children.Clear();
            BarHolders.RowDefinitions.Clear();

            if (data.Count == 0)
            {
                NotEnoughData.IsVisible = true;
                NotEnoughData.Text = "There are no entries.";
                return;
            }

            NotEnoughData.IsVisible = false;

            data.Sort(CoreValueData.CompareByTotalScoreDesc);
            
            // Bar widths are relative to the top value, whose bar is 0.72. Other bars are 0.648
            // times their ratio to the top value, with a floor of 0.1. Example: with a top score
            // of 4.0, a score of 2.0 gives 0.324 and a score of 0.4 gives 0.0648, which is raised
            // to 0.1.
            for (var i = 0; i < data.Count; i++)
            {
                var item = new CoreValueBarRenderer();
                
                if (i == 0)
                {
                    item.MaximumProgress = 0.72f;
                }
                else
                {
                    item.MaximumProgress = Math.Max(0.648f * (float) data[i].TotalScore / (float) data[0].TotalScore, 0.1f);
                }

                item.Animate = animate;
                item.IntegerValues = false;
                
                item.BindingContext = data[i];
                BarHolders.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(item, i);
                BarHolders.Children.Add(item);
            }
        }

        /// <summary>
        /// The tabs are inside the expander's content. While that content is null, tab selection
        /// does nothing.
        /// </summary>
        private Layout<View> GetPeriodTabsHolder()
        {
            if (Expander.Content == null) return null;
            
            var holder = Expander.Content.FindByName<Layout<View>>("TabHolders");

            return holder;
        }

        private void DeselectAllTabs()
        {
            var all = GetPeriodTabsHolder();

            if (all == null) return;
            
            foreach (var v in all.Children)
            {
                if (v is StatPeriodTabRenderer child)
                {
                    child.Deselect();
                }
            }
        }
        
        private void Select(DisciplinePeriod disciplinePeriod)
        {
            var all = GetPeriodTabsHolder();

            if (all == null) return;
            
            foreach (var v in all.Children)
            {
                if (v is StatPeriodTabRenderer child && child.Period == disciplinePeriod)
                {
                    child.Select();
                }
            }
        }

        private void StatPeriodTabRenderer_OnTapped(object sender, StatPeriodTabRenderer e)
        {
            // Tapping the tab that is already selected does not trigger a refresh.
            if (SelectedPeriod == e.Period) return;
            
            SelectedPeriod = e.Period;
            RefreshInternal(true);
        }

        private void Expander_OnTapped(object sender, EventArgs e)
        {
            // Tab selection is applied again here, because the tabs may not have existed when the
            // last refresh ran.
            DeselectAllTabs();
            Select(SelectedPeriod);
            
            // The icon glyph is chosen from the expander's new state.
            ExpandIcon.Glyph = Expander.IsExpanded ? "\uF615" : "\uF616";

            OnExpanded?.Invoke(this, Expander.IsExpanded);
        }
    }
}
