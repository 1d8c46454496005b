/*
 * Reply to a habit update, carrying the updated HabitMsg.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class UpdateHabitResponse
    {
        public HabitMsg updatedHabit;
    }
}
