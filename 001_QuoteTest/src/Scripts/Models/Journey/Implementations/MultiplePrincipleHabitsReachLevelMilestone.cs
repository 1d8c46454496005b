/*
 * Journey milestone that is met when a single principle holds enough habits at or above a level;
 * FirstParameter is the habit count and SecondParameter is the level. Each read scans
 * PrinciplesModel again and keeps the best principle's count, so habits spread across several
 * principles do not add up.
 */
using System;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journey.Implementations
{
    //Parameter 1: number of habits
    //Parameter 2: level
    public class MultiplePrincipleHabitsReachLevelMilestone : JourneyMilestoneWrapper
    {
        private const string ProgressPlaceholder = "{0}/{1}";
        
        public MultiplePrincipleHabitsReachLevelMilestone(JourneyMilestoneMsg journeyMilestoneMsg) : base(journeyMilestoneMsg) { }
        
        public override string Name => Settings.namePlaceholder.SwapPlaceholders(FirstParameter, SecondParameter);
        public override string Progress => ProgressPlaceholder.SwapPlaceholders(GetCompletedHabitsInPrinciple(), FirstParameter);

        protected override bool IsCompletedInternal() => GetCompletedHabitsInPrinciple() >= FirstParameter;
        
        /// <summary>
        /// Example: with SecondParameter 4, principle P has habit levels 4, 4, 1 and principle Q
        /// has 4, 4, 4. That gives counts of 2 and 3, so the result is 3. With no principles the
        /// result is 0.
        /// </summary>
        private int GetCompletedHabitsInPrinciple()
        {
            int maxNumberOfCompletedPrincipleHabits = 0;
            foreach (var principleWrapper in PrinciplesModel.Instance.GetAllPrinciples())
            {
                int habitsCompletedInPrinciple = 0;
                foreach (var habitWrapper in principleWrapper.Habits)
                {
                    if (habitWrapper.Level >= SecondParameter)
                        habitsCompletedInPrinciple++;
                }
                maxNumberOfCompletedPrincipleHabits = Math.Max(habitsCompletedInPrinciple, maxNumberOfCompletedPrincipleHabits);
            }

            return maxNumberOfCompletedPrincipleHabits;
        }
    }
}
