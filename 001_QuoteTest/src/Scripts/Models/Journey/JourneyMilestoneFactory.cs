/*
 * Turns a milestone message into the JourneyMilestoneWrapper subclass that matches the message's
 * type, so each kind of milestone supplies its own Name, Progress and completion test. The message
 * goes unchanged to the chosen constructor, and the base constructor copies the shared fields from
 * it.
 */
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Journey.Implementations;

namespace QuoteTest.Scripts.Models.Journey
{
    public class JourneyMilestoneFactory
    {
        public static JourneyMilestoneWrapper Create(JourneyMilestoneMsg journeyMilestoneMsg)
        {
            switch (journeyMilestoneMsg.type)
            {
                case JourneyMilestoneType.StartHabit:
                    return new StartHabitMilestone(journeyMilestoneMsg);
                case JourneyMilestoneType.ReachHabitStreak:
                    return new ReachHabitStreakMilestone(journeyMilestoneMsg);
                case JourneyMilestoneType.MultipleHabitsReachedLevel:
                    return new MultipleHabitsReachedLevelMilestone(journeyMilestoneMsg);
                case JourneyMilestoneType.ReachMoodHabitStreak:
                    return new ReachMoodHabitStreakMilestone(journeyMilestoneMsg);
                case JourneyMilestoneType.PrinciplesMultipleCoreValues:
                    return new PrinciplesMultipleCoreValuesMilestone(journeyMilestoneMsg);
                case JourneyMilestoneType.ReflectForXDays:
                    return new ReflectForXDaysMilestone(journeyMilestoneMsg);
                case JourneyMilestoneType.MultiplePrincipleHabitsReachLevel:
                    return new MultiplePrincipleHabitsReachLevelMilestone(journeyMilestoneMsg);
                case JourneyMilestoneType.ReachMoodPrincipleLevel:
                    return new ReachMoodPrincipleLevelMilestone(journeyMilestoneMsg);
            }

            // A type with no case here yields null, so callers must check the result before using
            // it.
            return null;
        }
    }
}
