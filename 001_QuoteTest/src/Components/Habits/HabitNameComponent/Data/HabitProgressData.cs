/*
 * One segment's level range plus the habit's level, from which the bar fill is computed.
 */
namespace QuoteTest.Components.Habits.HabitNameComponent.Data
{
    public class HabitProgressData
    {
        public int StartLevel;
        public int EndLevel;
        public int CurrentLevel;
    }
}
