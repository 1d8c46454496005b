/*
 * Journey milestone that is met when the mood habit's current streak reaches FirstParameter. The
 * streak is read from MoodsModel each time Progress or completion is checked.
 */
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journey.Implementations
{
    //Parameter 1: streak
    public class ReachMoodHabitStreakMilestone : JourneyMilestoneWrapper
    {
        private const string ProgressPlaceholder = "{0}/{1}";
        public ReachMoodHabitStreakMilestone(JourneyMilestoneMsg journeyMilestoneMsg) : base(journeyMilestoneMsg) { }

        public override string Name => Settings.namePlaceholder.SwapPlaceholders(FirstParameter);
        public override string Progress => ProgressPlaceholder.SwapPlaceholders(GetMoodHabitStreak(), FirstParameter);

        protected override bool IsCompletedInternal() => GetMoodHabitStreak() >= FirstParameter;

        private int GetMoodHabitStreak()
        {
            // A missing habit, or one not flagged IsMoodHabit, counts as a streak of 0, so the
            // milestone stays open and its progress count is 0.
            Messages.Habits.HabitWrapper moodHabit = MoodsModel.Instance.GetMoodHabitForChecking(true);
            if (moodHabit != null && moodHabit.IsMoodHabit)
                return moodHabit.CurrentStreak;
            return 0;
        }
    }
}
