/*
 * Keeps the signed-in user's discipline state in a process-wide singleton and turns it into chart
 * and progress data. InitializeWithLoginResponse must run first. It fills the sorted history,
 * point total and current goal that the other methods read, clears the period cache and drops
 * ModelUpdated subscribers. FetchHistory builds per-period chart data from the server's past days,
 * merges in the local current-goal data from GetDefaultHistoryData, and caches the result until
 * ClearCache or the next login. The snapshot methods count habits from HabitModel against the
 * current goal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuoteTest.Components.Discipline;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities.Extensions;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using static QuoteTest.Scripts.Models.Discipline.DisciplineDefinition;

namespace QuoteTest.Scripts.Models.Discipline
{
    public class DisciplineModel
    {
        public static readonly DisciplineModel Instance = new DisciplineModel();

        /// <summary>
        /// Raised after OnStreakIncreased changes DisciplinePoints. It is reset to null on each
        /// login, so subscribers must attach after InitializeWithLoginResponse.
        /// </summary>
        public Action ModelUpdated;
        /// <summary>
        /// Null until the first InitializeWithLoginResponse; after it, sorted ascending by date.
        /// </summary>
        public List<DisciplineHistoryWrapper> History { get; private set; }
        public DisciplineGoalWrapper CurrentGoal { get; private set; }
        public int DisciplinePoints { get; private set; }

        public int LastEntryPoints
        {
            // The final index is the latest entry after sorting; 100 is returned when the history is
            // empty.
            get => History.IsNullOrEmpty() ? 100 : History[History.Count - 1].Points;
        }

        /// <summary>
        /// Holds chart data per period. An entry stays until ClearCache or the next login, and
        /// failed fetches are never stored.
        /// </summary>
        private Dictionary<DisciplinePeriod, DisciplineChartData> cachedPeriods =
            new Dictionary<DisciplinePeriod, DisciplineChartData>();

        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            ModelUpdated = null;
            cachedPeriods.Clear();
            if (loginResponse.userDiscipline != null)
            {
                History = loginResponse.userDiscipline?.history != null
                    ? new List<DisciplineHistoryWrapper>(loginResponse.userDiscipline.history.ConvertAll<DisciplineHistoryWrapper>(h => new DisciplineHistoryWrapper(h)))
                    : new List<DisciplineHistoryWrapper>();
                
                // Sorting makes the last element the latest day, which LastEntryPoints and
                // FetchHistory's merge depend on.
                History.Sort(DisciplineHistoryWrapper.CompareDisciplineHistory);
                
                DisciplinePoints = loginResponse.userDiscipline.disciplinePoints;
                // CurrentGoal is null when the response has no goal.
                CurrentGoal = loginResponse.userDiscipline.currentGoal != null
                    ? new DisciplineGoalWrapper(loginResponse.userDiscipline.currentGoal)
                    : null;
            }
            else
            {
                // Without discipline data, the total starts at 1 with no history or goal.
                DisciplinePoints = 1;
                History = new List<DisciplineHistoryWrapper>();
                CurrentGoal = null;
            }
        }

        public void ClearCache()
        {
            cachedPeriods.Clear();
        }

        public void OnStreakIncreased(HabitWrapper habitWrapper)
        {
            // Only the total changes; History and any cached chart data stay as they were.
            DisciplinePoints += CalculateIncrement(habitWrapper);
            ModelUpdated?.Invoke();
        }

        private int CalculateIncrement(HabitWrapper habitWrapper)
        {
            // Checked in the order daily, weekly, monthly. The first flag that holds picks the
            // multiplier from app settings, and a habit with none of these flags adds 1.
            if (habitWrapper.IsDaily)
            {
                return Messages.AppMechanics.AppMechanics.Instance.disciplineSettings.dailyHabitDisciplineMultiplier;
            }

            if (habitWrapper.IsWeekly)
            {
                return Messages.AppMechanics.AppMechanics.Instance.disciplineSettings.weeklyHabitDisciplineMultiplier;
            }

            if (habitWrapper.IsMonthly)
            {
                return Messages.AppMechanics.AppMechanics.Instance.disciplineSettings.monthlyHabitDisciplineMultiplier;
            }

            return 1;
        }

        public async Task<DisciplineChartData> FetchHistory(DisciplinePeriod period)
        {
            // A cached period returns the same object each time, so all callers share one
            // instance.
            if (cachedPeriods.ContainsKey(period))
            {
                return cachedPeriods[period];
            }

            // Default needs no server call; it is built from the history and goal already held.
            if (period == DisciplinePeriod.Default)
            {
                DisciplineChartData defaultData = GetDefaultHistoryData();
                cachedPeriods[period] = defaultData;
                return defaultData;
            }
            
            // The range ends at today's midnight. For example, Week with today being the 20th
            // requests the 13th through the 20th.
            DateTime today = Utilities.TimeUtil.GetTodayMidnight();

            FetchDisciplineHistoryRequest request = new FetchDisciplineHistoryRequest()
            {
                startDate = DateMsg.FromDate(GetPeriodOffset(today, period)),
                endDate = DateMsg.FromDate(today)
            };
            
            FetchDisciplineHistoryResponse response = await RestService.Instance.SendRequestToMainServer<FetchDisciplineHistoryResponse>(
                FetchDisciplineHistoryRequest.Url, request);

            // A null response or missing history skips everything below and returns empty chart
            // data that is not cached, so a later call tries again.
            if (response != null && response.history != null)
            {
                List<DisciplineHistoryWrapper> historyWrappers = response.history.ConvertAll(h => new DisciplineHistoryWrapper(h));
                
                historyWrappers.Sort(DisciplineHistoryWrapper.CompareDisciplineHistory);

                // penaltyTarget reuses each history day's penalty points as a second series on the
                // same dates.
                DisciplineChartData chartData = new DisciplineChartData()
                {
                    historyWrappers = historyWrappers,
                    ShowOnlyCheckPoints = true,
                    penaltyTarget = historyWrappers.ConvertAll(h => new DisciplineHistoryWrapper(h.PenaltyPoints, h.Date))
                };

                if (!response.goalMsgs.IsNullOrEmpty())
                {
                    chartData.goalTarget = new List<DisciplineHistoryWrapper>();

                    foreach (DisciplineGoalMsg disciplineGoalMsg in response.goalMsgs)
                    {
                        DateTime goalStartTime = disciplineGoalMsg.startDate.ToDateTime();

                        // Current goal has special chart (not checkpoint one) so we don't draw it if fetched 
                        // (user may have completed some other goals that has priority so we have to check goal ID)
                        if (CurrentGoal == null || CurrentGoal.StartDate != goalStartTime)
                        {
                            List<DisciplineHistoryWrapper> interpolatedCheckpoints = InterpolateGoalPoints(
                                disciplineGoalMsg.startDate.ToDateTime(),
                                disciplineGoalMsg.endDate.ToDateTime(),
                                disciplineGoalMsg.goalStart,
                                disciplineGoalMsg.goalEnd);
                        
                            // IsCheckpoint is set after AddRange and still shows in goalTarget,
                            // because the list holds the same wrapper objects. The flag marks
                            // where each past goal line begins.
                            chartData.goalTarget.AddRange(interpolatedCheckpoints);
                            if (interpolatedCheckpoints.Count > 0)
                            {
                                interpolatedCheckpoints[0].IsCheckpoint = true;
                            }
                        }  
                    }

                    // Interpolated goal points can fall outside the requested range, so goal and
                    // penalty points outside it are dropped. This trimming and sorting happens
                    // only when the response had goals.
                    chartData.goalTarget.RemoveAll(m => m.Date < request.startDate.ToDateTime() ||
                                                        m.Date > request.endDate.ToDateTime());
                    chartData.penaltyTarget.RemoveAll(m => m.Date < request.startDate.ToDateTime() ||
                                                           m.Date > request.endDate.ToDateTime());

                    chartData.penaltyTarget.Sort(DisciplineHistoryWrapper.CompareDisciplineHistory);
                    chartData.goalTarget.Sort(DisciplineHistoryWrapper.CompareDisciplineHistory);
                }
                
                // The current goal's line comes from local state, not from the fetch, so it is
                // appended after the past goals.
                DisciplineChartData defaultData = GetDefaultHistoryData();
                // goalTarget is still null when the response had no goals, so it starts empty.
                if (chartData.goalTarget == null)
                    chartData.goalTarget = new List<DisciplineHistoryWrapper>();
                if (defaultData.goalTarget != null)
                    chartData.goalTarget.AddRange(defaultData.goalTarget);

                // Local history is appended only for days after the last fetched day, so no date
                // gets two points. For example, with fetched days up to the 18th and local days
                // from the 17th to the 20th, only the 19th and 20th are added. With no fetched
                // history, every local day is taken.
                DateTime lastValueDate = chartData.historyWrappers.IsNullOrEmpty()
                    ? DateTime.MinValue
                    : chartData.historyWrappers[chartData.historyWrappers.Count - 1].Date;
                for (int i = 0; i < defaultData.historyWrappers.Count; ++i)
                {
                    DisciplineHistoryWrapper history = defaultData.historyWrappers[i];
                    if (history.Date > lastValueDate)
                    {
                        chartData.historyWrappers.Add(history);
                    }
                }

                // Same merge for penalties. defaultData.penaltyTarget is null without a current
                // goal, and the loop condition handles that.
                lastValueDate = chartData.penaltyTarget.IsNullOrEmpty()
                    ? DateTime.MinValue
                    : chartData.penaltyTarget[chartData.penaltyTarget.Count - 1].Date;
                for (int i = 0; defaultData.penaltyTarget != null && i < defaultData.penaltyTarget.Count; ++i)
                {
                    DisciplineHistoryWrapper penalty = defaultData.penaltyTarget[i];
                    if (penalty.Date > lastValueDate)
                    {
                        chartData.penaltyTarget.Add(penalty);
                    }
                }
                
                cachedPeriods.AddOrOverwrite(period, chartData);
                
                return cachedPeriods[period];
            }

            return new DisciplineChartData()
            {
                historyWrappers = new List<DisciplineHistoryWrapper>()
            };
        }
        
        /// <summary>
        /// Builds chart data from held state alone. Without a current goal, it returns History
        /// itself as the series, with no goal or penalty lines. With a goal, it adds a straight
        /// goal line over the goal dates, a penalty series, and a copy of History trimmed to those
        /// dates.
        /// </summary>
        public DisciplineChartData GetDefaultHistoryData()
        {
            DisciplineChartData data = new DisciplineChartData()
            {
                historyWrappers = History
            };

            if (CurrentGoal != null)
            {
                data.goalTarget = InterpolateGoalPoints(CurrentGoal.StartDate, CurrentGoal.EndDate,
                    CurrentGoal.GoalStart, CurrentGoal.GoalEnd);

                data.penaltyTarget =
                    History.ConvertAll(h => new DisciplineHistoryWrapper(h.PenaltyPoints, h.Date));

                // Copies the list before trimming, so RemoveAll does not delete entries from
                // History.
                data.historyWrappers = new List<DisciplineHistoryWrapper>(data.historyWrappers);
    
                data.historyWrappers.RemoveAll(m => m.Date < CurrentGoal.StartDate ||
                                       m.Date > CurrentGoal.EndDate);

                // If no history falls inside the goal dates, one point with the goal's point
                // snapshot is placed on the day before the goal starts.
                if (data.historyWrappers.IsNullOrEmpty())
                {
                    data.historyWrappers.Add(new DisciplineHistoryWrapper(
                        CurrentGoal.DisciplinePointsSnapshot, CurrentGoal.StartDate.AddDays(-1)));
                }
            }

            data.ShowOnlyFirstAndLast = true;

            return data;
        }

        /// <summary>
        /// Produces one point per day from startDate to endDate inclusive, stepping by the average
        /// daily change. For example, 100 to 110 over 5 days gives an increment of 2 and the values
        /// 100, 102, 104, 106, 108 and 110. The running value is cast to int after every step,
        /// truncating toward zero.
        /// </summary>
        public static List<DisciplineHistoryWrapper> InterpolateGoalPoints(DateTime startDate, DateTime endDate,
            int startPoints, int endPoints)
        {
            List<DisciplineHistoryWrapper> points = new List<DisciplineHistoryWrapper>();

            DateTime currentDay = startDate;

            // The point difference is an int, but dividing by a double TotalDays keeps the
            // fractional part.
            double increment = (endPoints - startPoints) / (endDate - startDate).TotalDays;
            int currentValue = startPoints;
            
            while (currentDay <= endDate)
            {
                points.Add(new DisciplineHistoryWrapper(currentValue, currentDay));
                currentDay = currentDay.AddDays(1);
                currentValue = (int)(currentValue + increment);
            }

            return points;
        }

        /// <summary>
        /// Returns the start of a range that ends at from. Month uses AddMonths, which clamps to
        /// the target month's length: 31 March goes to 28 or 29 February. TwoWeeks steps back 13
        /// days. Any period not listed, Default included, returns from unchanged.
        /// </summary>
        public static DateTime GetPeriodOffset(DateTime from, DisciplinePeriod period)
        {
            switch (period)
            {
                case DisciplinePeriod.Week:
                    return from.AddDays(-7);
                case DisciplinePeriod.TwoWeeks:
                    return from.AddDays(-13);
                case DisciplinePeriod.Month:
                    return from.AddMonths(-1);
                case DisciplinePeriod.Year:
                    return from.AddYears(-1);
                case DisciplinePeriod.All:
                    return from.AddYears(-30);
            }

            return from;
        }
        
        /// <summary>
        /// Counts today's eligible habits as Max. A habit that reports IsCompletedForToday counts
        /// as Completed, but a non-daily one counts only if one of its check-ins falls on its
        /// CurrentDate. A habit that is not completed but has a positive score counts as
        /// InProgress.
        /// </summary>
        public DisciplineSnapshot GetSnapshotForToday()
        {
            DisciplineSnapshot snapshot = new DisciplineSnapshot();
            List<HabitWrapper> habits = HabitModel.Instance.GetAllHabits();
            DateTime currentDay = Utilities.TimeUtil.GetTodayMidnight();

            foreach (HabitWrapper habitWrapper in habits)
            {
                if (habitWrapper.IsEligibleForDay(currentDay))
                {
                    ++snapshot.Max;
                    
                    if (habitWrapper.IsCompletedForToday())
                    {
                        if (habitWrapper.IsDaily)
                        {
                            ++snapshot.Completed;
                        }
                        else
                        {
                            if (habitWrapper.Checkins.FindAll(h => h.Date == habitWrapper.CurrentDate).Count > 0)
                                ++snapshot.Completed;
                        }
                    }
                    else if (habitWrapper.CurrentScore > 0)
                    {
                        ++snapshot.InProgress;
                    }
                }
            }

            // Uses integer division over whole days, with a floor of 1 below; for example, 100 to
            // 150 over 7 days gives 50 / 7 = 7. CurrentGoal must be set and must span at least one
            // day.
            int dailyGoal = (CurrentGoal.GoalEnd - CurrentGoal.GoalStart) /
                            (CurrentGoal.EndDate - CurrentGoal.StartDate).Days;

            snapshot.Goal = Math.Max(1, dailyGoal);


            return snapshot;
        }

        /// <summary>
        /// Measures progress over the current goal's dates, not a calendar week; Goal is the goal's
        /// whole point gain. A daily habit adds every eligible day before the goal end to Max, but
        /// only days up to yesterday to Completed. Other habits add their check-ins from the goal
        /// start to yesterday, and take Max from their frequency.
        /// </summary>
        public DisciplineSnapshot GetSnapshotForWeek()
        {
            DisciplineSnapshot snapshot = new DisciplineSnapshot();

            snapshot.Goal = (CurrentGoal.GoalEnd - CurrentGoal.GoalStart);
            List<HabitWrapper> habits = HabitModel.Instance.GetAllHabits();
            
            DateTime weekStart = Utilities.TimeUtil.GetDateZeroTime(CurrentGoal.StartDate);
            DateTime todayTime = Utilities.TimeUtil.GetTodayMidnight().AddDays(-1); // Statistics load for yesterday

            DateTime weekEnd = Utilities.TimeUtil.GetDateZeroTime(CurrentGoal.EndDate);

            foreach (HabitWrapper habitWrapper in habits)
            {
                if (habitWrapper.IsDaily)
                {
                    for (DateTime currentDay = weekStart; currentDay < weekEnd; currentDay = currentDay.AddDays(1))
                    {
                        if (habitWrapper.IsEligibleForDay(currentDay))
                        {
                            ++snapshot.Max;

                            if (currentDay <= todayTime)
                            {
                                if (habitWrapper.GetScoreForDay(currentDay).IsCompletedForTheDay())
                                {
                                    ++snapshot.Completed;
                                }
                            }
                        }
                    }
                }
                else
                {
                    snapshot.Completed += Habits.HabitUtil.GetTotalCheckinsInTimeframe(habitWrapper, weekStart,
                        todayTime);
                    if (habitWrapper.IsWeekly)
                    {
                        snapshot.Max += habitWrapper.FrequencyNumber;
                    }
                    else if (habitWrapper.IsMonthly)
                    {
                        // Integer division, so a monthly FrequencyUnit of 10 adds 2.
                        snapshot.Max += habitWrapper.FrequencyUnit / 4;
                    }
                }
            }

            // Adds today's Completed and InProgress from the daily snapshot, because completions
            // above stop at yesterday; today's Max is not added.
            DisciplineSnapshot todaySnapshot = GetSnapshotForToday();;
            snapshot.InProgress += todaySnapshot.InProgress;
            snapshot.Completed += todaySnapshot.Completed;
            
            return snapshot;
        }
    }

    /// <summary>
    /// Holds habit counts for a period plus the point goal, filled by the two snapshot methods.
    /// </summary>
    public class DisciplineSnapshot
    {
        public int Completed;
        public int InProgress;
        public int Goal;
        public int Max;

        /// <summary>
        /// Formats Completed over Goal as a percentage with one decimal and a dot separator
        /// whatever the device culture; for example, 3 of 8 gives "37.5%".
        /// </summary>
        public string GetCompletionPercentage()
        {
            return ((float)this.Completed / this.Goal * 100).ToString("N1", System.Globalization.CultureInfo.InvariantCulture) + "%";
        }
    }
}
