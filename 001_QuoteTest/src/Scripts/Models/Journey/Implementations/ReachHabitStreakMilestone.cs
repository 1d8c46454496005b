/*
 * Journey milestone that is met when any habit's current streak reaches FirstParameter. Progress
 * shows the highest current streak among all habits against that target and is recomputed on each
 * read.
 */
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journey.Implementations
{
    //Parameter 1: streak
    public class ReachHabitStreakMilestone : JourneyMilestoneWrapper
    {
        private const string ProgressPlaceholder = "{0}/{1}";
        public ReachHabitStreakMilestone(JourneyMilestoneMsg journeyMilestoneMsg) : base(journeyMilestoneMsg) { }

        public override string Name => Settings.namePlaceholder.SwapPlaceholders(FirstParameter);
        public override string Progress => ProgressPlaceholder.SwapPlaceholders(GetMaxStreakForHabit(), FirstParameter);

        protected override bool IsCompletedInternal() => GetMaxStreakForHabit() >= FirstParameter;
        private int GetMaxStreakForHabit()
        {
            // Starting at 0 means that no habits, or only zero or negative streaks, yield 0.
            // Example: streaks 2, 7 and 4 give 7.
            int maxHabitStreak = 0;
            foreach (HabitWrapper habit in HabitModel.Instance.GetAllHabits())
            {
                if (habit.CurrentStreak > maxHabitStreak)
                    maxHabitStreak = habit.CurrentStreak;
            }
            return maxHabitStreak;
        }
    }
}
