/*
 * Journey milestone that is met once the number of habits reaches FirstParameter. It counts every
 * habit from HabitModel except those flagged IsReflectPrinciple, and recounts on each read.
 */
using System;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journey.Implementations
{
    //Parameter 1: number of habits
    public class StartHabitMilestone : JourneyMilestoneWrapper
    {
        private const string ProgressPlaceholder = "{0}/{1}";
        
        public StartHabitMilestone(JourneyMilestoneMsg journeyMilestoneMsg) : base(journeyMilestoneMsg) { }

        public override string Name => Settings.namePlaceholder.SwapPlaceholders(FirstParameter);
        public override string Progress => ProgressPlaceholder.SwapPlaceholders(GetNumberOfHabits(), FirstParameter);

        protected override bool IsCompletedInternal() => GetNumberOfHabits() >= FirstParameter;
        
        private int GetNumberOfHabits()
        {
            var habits = HabitModel.Instance.GetAllHabits();
            int habitsCount = 0;
            foreach (var habitWrapper in habits)
            {
                if (!habitWrapper.IsReflectPrinciple)
                    habitsCount++;
            }

            // Capping at FirstParameter keeps the progress count from going past the target.
            // Example: 5 counted habits with FirstParameter 3 gives 3, so Progress pairs 3 with 3.
            return Math.Min(habitsCount, FirstParameter);
        }
    }
}
