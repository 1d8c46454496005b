/*
 * Pairs one habit name with the habit's current level for a single milestone view.
 */
using static QuoteTest.Scripts.Messages.AppMechanics.HabitSettings;

namespace QuoteTest.Components.Habits.HabitNameComponent.Data
{
    public class HabitNameMilestoneData
    {
        public HabitName HabitName;
        public int CurrentLevel;
    }
}
