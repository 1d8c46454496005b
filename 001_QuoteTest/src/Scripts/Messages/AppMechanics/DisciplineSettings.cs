/*
 * Plain deserialized values: per-frequency habit discipline multipliers, goal-scaling start and
 * end, and low and starting discipline numbers.
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class DisciplineSettings
    {
        public int dailyHabitDisciplineMultiplier;
        public int weeklyHabitDisciplineMultiplier;
        public int monthlyHabitDisciplineMultiplier;

        //Goal scaling
        public int startGoal;
        public int endGoal;

        public int lowStart;
        public int lowEnd;
        public int startDiscipline;
    }
}
