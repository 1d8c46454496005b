/*
 * Gives a chart one interface over three point series: habit streak, mood and discipline points.
 * Each provider supplies a title, explanatory text, the latest value and an async GetData that
 * returns chart data for a period. The habit and mood providers compute synchronously, while the
 * discipline provider awaits DisciplineModel.FetchHistory, which can call the server.
 * DefaultLineColor reads an application resource unless a subclass overrides it.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Discipline;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using static QuoteTest.Scripts.Models.Discipline.DisciplineDefinition;

namespace QuoteTest.Scripts.Models.Discipline
{
    public abstract class DisciplineHistoryProvider
    {
        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract int LastPointEntry { get; }

        public abstract Task<DisciplineChartData> GetData(DisciplinePeriod disciplinePeriod);
        public virtual Color DefaultLineColor
        {
            // The resource indexer throws if the key is absent, and the cast throws if the value
            // is not a Color.
            get { return (Color)Application.Current.Resources["ReflectPrimaryVariant"]; }
        }
    }

    public class HabitStreakHistoryProvider : DisciplineHistoryProvider
    {
        /// <summary>
        /// The habit whose streak is charted; fixed at construction.
        /// </summary>
        public HabitWrapper Habit { get; private set; }

        public HabitStreakHistoryProvider(HabitWrapper habitWrapper)
        {
            Habit = habitWrapper;
        }

        public override string Name
        {
            get => "Habit Streak History";
        }

        public override Color DefaultLineColor
        {
            get => ColorUtil.GetFromResources("HabitStreakLineColor");
        }

        public override string Description
        {
            get
            {
                return "Whenever you complete habit for that day, your streak is increased. If you missed habit completion streak is reset. When you achieve enough number of streaks, your habit will level up. Streak can be reset only to lower limit for your level.";
            }
        }

        public override int LastPointEntry
        {
            get => Habit.CurrentStreak;
        }

        /// <summary>
        /// There is no await here, so HabitUtil runs synchronously and the caller gets an already
        /// completed task.
        /// </summary>
        public override async Task<DisciplineChartData> GetData(DisciplinePeriod disciplinePeriod)
        {
            return Habits.HabitUtil.GetHabitStreakHistory(Habit, disciplinePeriod);
        }
    }
    
    public class MoodHistoryProvider : DisciplineHistoryProvider
    {
        public override string Name
        {
            get => "Mood History";
        }

        public override string Description { get; }

        public override int LastPointEntry
        {
            // Takes the MoodRank of the final element of MoodEntries, or 0 when the list is null
            // or empty.
            get => MoodsModel.Instance.MoodEntries.IsNullOrEmpty() ?
                0 : MoodsModel.Instance.MoodEntries[MoodsModel.Instance.MoodEntries.Count - 1].MoodRank;
        }

        /// <summary>
        /// Sets only historyWrappers, so the mood chart has no goal or penalty series.
        /// </summary>
        public override async Task<DisciplineChartData> GetData(DisciplinePeriod disciplinePeriod)
        {
            return new DisciplineChartData()
            {
                historyWrappers = MoodsModel.Instance.GetMoodHistory(disciplinePeriod)
            };
        }
    }

    public class UserDisciplineHistoryProvider : DisciplineHistoryProvider
    {
        public override string Name
        {
            get => "Discipline Points";
        }

        public override string Description
        {
            get
            {
                return "Discipline points are calculated based on your habits streak. For every streak completed you gain discipline points.";
            }
        }

        public override int LastPointEntry
        {
            // Reads the model's running total, which OnStreakIncreased raises between logins.
            get => Discipline.DisciplineModel.Instance.DisciplinePoints;
        }

        /// <summary>
        /// Delegates to DisciplineModel, which reuses a cached result for the period after a
        /// successful fetch.
        /// </summary>
        public override async Task<DisciplineChartData> GetData(DisciplinePeriod disciplinePeriod)
        {
            return await Discipline.DisciplineModel.Instance.FetchHistory(disciplinePeriod);
        }
    }
}
