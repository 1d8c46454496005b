/*
 * Request body for adding a note to a user's habit, sent to the route in Url.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class CreateHabitNoteRequest
    {
        public static string Url { get { return "/habit/note/create"; } }

        public long userHabitId;
        public string description;
        public bool notePublic;
    }
}
