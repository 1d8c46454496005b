/*
 * Request for creating a habit, sent to Url, carrying the new habit together with principle and
 * principle list ids and a PrincipleMsg.
 */
using QuoteTest.Scripts.Messages.Principles;

namespace QuoteTest.Scripts.Messages.Habits
{
    public class CreateHabitRequest
    {
        public static string Url { get { return "/habit/create"; } }

        public long principleId;
        public long principleListId;
        public HabitMsg newHabit;
        public PrincipleMsg newPrinciple;
    }
}
