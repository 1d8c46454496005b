/*
 * Draws a seven-bar chart of average habit completions per weekday, scoped to one habit, to one
 * principle's habits, or to all habits. Refresh drives everything: non-premium users get a locked
 * overlay and nothing else runs. Otherwise GetEntries adds up check-ins per weekday into a shared
 * dictionary, and GetStartTime sets the date range. Each weekday's total is then divided by how
 * often that weekday fell in the range, and the bars are scaled against the largest average.
 * HabitWrapper takes precedence over PrincipleWrapper in every scope decision, and with both null
 * the chart covers all habits.
 */
namespace QuoteTest.Components.Stats.Charts
{
    using Newtonsoft.Json;
    using QuoteTest.Components.Stats;
    using QuoteTest.Components.Stats.Renderers;
    using QuoteTest.Scripts.Messages.Habits;
    using QuoteTest.Scripts.Models;
    using QuoteTest.Scripts.Models.Habits;
    using QuoteTest.Scripts.Models.Principles;
    using QuoteTest.Scripts.Payments;
    using QuoteTest.Scripts.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Xamarin.CommunityToolkit.Helpers;
    using Xamarin.CommunityToolkit.UI.Views;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitCompletionsPerDayChartView : ContentView
    {
        /// <summary>
        /// When set, the chart covers only this habit and PrincipleWrapper is ignored.
        /// </summary>
        public HabitWrapper HabitWrapper { get; set; }

        public PrincipleWrapper PrincipleWrapper { get; set; }

        public HabitCompletionsPerDayChartView()
        {
            this.InitializeComponent();
        }

        public void Refresh()
        {
            // The early return below leaves any previously built bars and labels as they were.
            if (!UserModel.Instance.FeatureStatus.premium)
            {
                this.LockedChartView.IsVisible = true;
                // The lazy content is loaded before Content is read, and the cast is null-checked
                // before configuring it.
                this.LockedChartView.LoadView();

                var lockedChartView = this.LockedChartView.Content as LockedChartView;
                if (lockedChartView != null)
                {
                    lockedChartView.Reason = this.GetReason();
                    lockedChartView.SetImage("habit_avg_locked.png");
                    lockedChartView.SetFormattedString("Analyze how you **perform** every day separately");
                }

                return;
            }

            this.LockedChartView.IsVisible = false;
            // Making the hidden overlay input-transparent lets touches reach the chart beneath it.
            this.LockedChartView.InputTransparent = true;

            // Keyed by weekday; weekdays with no check-ins have no key and get a fresh zeroed
            // entry in the loop.
            Dictionary<DayOfWeek, HabitDailyStats> entries = new Dictionary<DayOfWeek, HabitDailyStats>();

            // Collect completions per day of week
            this.GetEntries(entries);

            // Go through all dates then
            List<HabitDailyStats> habitDailyEntries = new List<HabitDailyStats>();
            double maxValue = 0;
            double maxDailyAvg = 0;
            DateTime startTime = GetStartTime();
            DateTime endTime = TimeUtil.GetTodayMidnight();

            // Create date range using start time to current
            for (int i = 0; i < 7; i++)
            {
                // Maps i = 0..6 to Monday..Sunday; at i = 6, 7 % 7 = 0 gives Sunday, so Sunday is
                // the last bar.
                var dow = (DayOfWeek)((i + 1) % 7);
                HabitDailyStats entry = new HabitDailyStats { DayOfWeek = dow };
                if (entries.ContainsKey(dow))
                {
                    // The dictionary's own object is reused, so the average and progress written
                    // later land on it.
                    entry = entries[dow];
                }

                // Now calculate # of those days within the date range
                var dowCount = TimeUtil.CountDayOfWeekInPeriod(dow, startTime, endTime);
                // A weekday that never occurs in the range keeps its average untouched, which
                // avoids dividing by zero.
                if (dowCount >= 1)
                {
                    // Example: 6 Monday completions over 3 Mondays in the range gives an average
                    // of 2.0.
                    entry.AvgCompletion = entry.CompletedHabits / (double)dowCount;
                }

                // Store this for further calculations
                habitDailyEntries.Add(entry);

                // Update max value for scaling
                maxValue = Math.Max(maxValue, entry.CompletedHabits);
                maxDailyAvg = Math.Max(maxDailyAvg, entry.AvgCompletion);
            }

            // Find max value to scale graph, add 10% buffer
            maxValue = (1.1) * maxDailyAvg;
            // With no completions at all the scale falls back to 1, so the RelativeProgress
            // division below never divides by zero.
            if (maxValue == 0)
            {
                maxValue = 1;
            }

            // Example: a largest average of 2.0 gives a scale of 2.2, so the labels read "1.10"
            // and "2.20"; invariant culture keeps the dot as decimal separator.
            this.MidValueLabel.Text = (maxValue / 2).ToString("N2", CultureInfo.InvariantCulture);

            // Clear previous crap
            this.BarHolders.Children.Clear();
            this.BarHolders.ColumnDefinitions.Clear();

            List<HabitDayRenderer> dayRenderers = new List<HabitDayRenderer>();
            for (int i = 0; i < habitDailyEntries.Count; i++)
            {
                HabitDayRenderer habitDayRenderer = new HabitDayRenderer();
                var entry = habitDailyEntries[i];
                // Because the scale is 1.1 times the largest average, the tallest bar reaches
                // about 0.91; an average of 1.0 against a 2.2 scale gives about 0.45.
                entry.RelativeProgress = entry.AvgCompletion / maxValue;
                habitDayRenderer.BindingContext = entry;
                dayRenderers.Add(habitDayRenderer);
            }

            this.BarHolders.Children.AddHorizontal(dayRenderers);

            this.MaxValueLabel.Text = maxValue.ToString("N2", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds into the caller's dictionary without clearing it, so totals accumulate across every
        /// habit.
        /// </summary>
        public static void GetAllEntriesForAllHabits(Dictionary<DayOfWeek, HabitDailyStats> entries)
        {
            // Get list of habits
            var habits = HabitModel.Instance.GetAllHabits();
            foreach (var habit in habits)
            {
                GetEntriesForHabit(habit, entries);
            }
        }

        public static void GetEntriesForHabit(HabitWrapper habitWrapper, Dictionary<DayOfWeek, HabitDailyStats> entries)
        {
            // Each check-in counts as one completion on its date's weekday, and the weekday entry
            // is created the first time it is seen.
            foreach (var checkin in habitWrapper.Checkins)
            {
                if (!entries.ContainsKey(checkin.Date.DayOfWeek))
                {
                    entries.Add(checkin.Date.DayOfWeek, new HabitDailyStats { DayOfWeek = checkin.Date.DayOfWeek });
                }

                var numOfHabits = 1; // number of habits is 1 if its a simple checkin
                if (habitWrapper.IsMonthly)
                {
                    numOfHabits = 1;
                }

                entries[checkin.Date.DayOfWeek].CompletedHabits += numOfHabits;
            }
        }

        /// <summary>
        /// Start of the averaging range, which ends at today's midnight in Refresh.
        /// </summary>
        public DateTime GetStartTime()
        {
            if (this.HabitWrapper != null)
            {
                return this.HabitWrapper.CreatedTimestampMidnight;
            }
            else if (this.PrincipleWrapper != null)
            {
                // The principle's Unix timestamp is converted and cut to midnight, so the range
                // starts at a day boundary like the habit case.
                return TimeUtil.GetDateZeroTime(TimeUtil.UnixTimeStampToDateTime(this.PrincipleWrapper.CreatedTimestamp));
            }

            return HabitModel.Instance.GetOldestHabitCreationDate;
        }

        public void GetEntries(Dictionary<DayOfWeek, HabitDailyStats> entries)
        {
            // If we got a single habit, only calculate this stat
            if (this.HabitWrapper != null)
            {
                HabitCompletionsPerDayChartView.GetEntriesForHabit(this.HabitWrapper, entries);
            }
            else if (this.PrincipleWrapper != null)
            {
                // Loop through all habits from the principle
                foreach (var habitWrapper in this.PrincipleWrapper.Habits)
                {
                    HabitCompletionsPerDayChartView.GetEntriesForHabit(habitWrapper, entries);
                }
            }
            else
            {
                HabitCompletionsPerDayChartView.GetAllEntriesForAllHabits(entries);
            }
        }

        /// <summary>
        /// Picks the upgrade-prompt reason for the locked overlay, using the same scope precedence
        /// as GetEntries.
        /// </summary>
        public GoPremiumReason GetReason()
        {
            if (this.HabitWrapper != null)
            {
                return GoPremiumReason.HabitAvgSingle;
            }
            else if (this.PrincipleWrapper != null)
            {
                return GoPremiumReason.HabitAvgPrinciple;
            }

            return GoPremiumReason.HabitAvgAll;
        }
    }
}
