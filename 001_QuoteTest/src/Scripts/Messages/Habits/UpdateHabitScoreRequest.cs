/*
 * Request to change a habit's score by scoreIncrement for the day given in date, with flags
 * marking the habit as skipped or to be completed.
 */
using static QuoteTest.Scripts.Messages.ApplicationDefinition;

namespace QuoteTest.Scripts.Messages.Habits
{
    public class UpdateHabitScoreRequest
    {
        public static string Url { get { return "/habit/score_increment"; } }
        
        public long habitId;
        public int scoreIncrement;
        public DateMsg date;
        public bool skippedHabit;
        public bool shouldComplete;
    }
}
