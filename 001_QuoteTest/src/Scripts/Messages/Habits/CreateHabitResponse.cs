/*
 * Reply to habit creation, returning the habit and a PrincipleMsg alongside it.
 */
using QuoteTest.Scripts.Messages.Principles;

namespace QuoteTest.Scripts.Messages.Habits
{
    public class CreateHabitResponse
    {
        public HabitMsg habit;
        public PrincipleMsg newPrinciple;
    }
}
