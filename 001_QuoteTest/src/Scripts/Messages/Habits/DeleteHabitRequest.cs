/*
 * Request naming, by id, the habit to delete at Url.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class DeleteHabitRequest
    {
        public static string Url { get { return "/habit/delete"; } }
        
        public long habitId;
    }
}
