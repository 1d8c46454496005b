/*
 * Reply to note creation, carrying the created note as a HabitNoteMsg.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class CreateHabitNoteResponse
    {
        public HabitNoteMsg newNote;
    }
}
