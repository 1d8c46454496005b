/*
 * Groups the milestone kinds as plain int constants from 1 to 8 rather than as an enum. They
 * therefore compare directly with int fields, with no cast needed.
 */
namespace QuoteTest.Scripts.Models.Journey
{
    public static class JourneyMilestoneType
    {
        public const int StartHabit = 1;
        public const int ReachHabitStreak = 2;
        public const int MultipleHabitsReachedLevel = 3;
        public const int ReachMoodHabitStreak = 4;
        public const int PrinciplesMultipleCoreValues = 5;
        public const int ReflectForXDays = 6;
        public const int MultiplePrincipleHabitsReachLevel = 7;
        public const int ReachMoodPrincipleLevel = 8;
    }
}
