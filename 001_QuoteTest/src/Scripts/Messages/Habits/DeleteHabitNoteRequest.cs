/*
 * Request naming, by id, the habit note to delete at Url.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class DeleteHabitNoteRequest
    {
        public static string Url { get { return "/habit/note/delete"; } }
        
        public long habitNoteId;
    }
}
