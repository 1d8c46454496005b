/*
 * Reply to note deletion; success starts true, so a reply that omits it still reads as success.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class DeleteHabitNoteResponse
    {
        public bool success = true;
    }
}
