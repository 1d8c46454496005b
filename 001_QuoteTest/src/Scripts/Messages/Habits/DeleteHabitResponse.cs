/*
 * Reply to habit deletion; success defaults to false, unlike the note deletion reply.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class DeleteHabitResponse
    {
        public bool success;
    }
}
