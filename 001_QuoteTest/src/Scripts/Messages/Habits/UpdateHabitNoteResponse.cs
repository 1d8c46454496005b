/*
 * Reply to a note edit; success stays true unless the reply sets it.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class UpdateHabitNoteResponse
    {
        public bool success = true;
    }
}
