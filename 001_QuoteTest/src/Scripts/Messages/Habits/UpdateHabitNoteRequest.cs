/*
 * Request carrying a note id with its new text and public flag, sent to Url.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class UpdateHabitNoteRequest
    {
        public static string Url = "/habit/note/update";

        public long habitNoteId;
        public string description;
        public bool notePublic;
    }
}
