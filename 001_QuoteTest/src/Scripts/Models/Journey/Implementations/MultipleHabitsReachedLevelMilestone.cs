/*
 * Journey milestone that is met once enough habits have reached a required level, counting across
 * all habits; FirstParameter is the habit count and SecondParameter is the level. Progress and
 * completion both recount from HabitModel on every read, so they follow habit changes without any
 * stored state.
 */
using System.Diagnostics.CodeAnalysis;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journey.Implementations
{
    //Parameter 1: number of habits
    //Parameter 2: level
    public class MultipleHabitsReachedLevelMilestone : JourneyMilestoneWrapper
    {
        private const string ProgressPlaceholder = "{0}/{1}";

        public MultipleHabitsReachedLevelMilestone(JourneyMilestoneMsg journeyMilestoneMsg) : base(journeyMilestoneMsg) { }
        
        public override string Name => Settings.namePlaceholder.SwapPlaceholders(FirstParameter, SecondParameter);
        public override string Progress => ProgressPlaceholder.SwapPlaceholders(GetNumberOfCompletedHabits(), FirstParameter);

        protected override bool IsCompletedInternal()
        {
            return GetNumberOfCompletedHabits() >= FirstParameter;
        }

        /// <summary>
        /// Example: with SecondParameter 5 and habit levels 6, 5, 2 and 7, the count is 3, which
        /// meets FirstParameter 3. The count is not capped, so it can go past the target.
        /// </summary>
        private int GetNumberOfCompletedHabits()
        {
            int numberOfCompletedHabits = 0;
            foreach (HabitWrapper habitWrapper in HabitModel.Instance.GetAllHabits())
            {
                if (habitWrapper.Level >= SecondParameter)
                    numberOfCompletedHabits++;
            }
            return numberOfCompletedHabits;
        }
    }
}
