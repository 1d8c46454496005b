/*
 * Reply to a score change, reporting the habit's new score, streak, level and check-in count,
 * whether discipline changed, and any interest updates.
 */
using static QuoteTest.Scripts.Messages.ApplicationDefinition;

namespace QuoteTest.Scripts.Messages.Habits
{
    public class UpdateScoreHabitResponse
    {
        public int newScore;
        public int currentStreak;
        public int currentLevel;
        public int totalCheckins;
        public bool updatedDiscipline;
        public UserInterestDefinition.InterestUpdateResponse updateUserInterests;
    }
}
