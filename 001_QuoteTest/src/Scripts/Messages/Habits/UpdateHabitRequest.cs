/*
 * Request sending a whole HabitMsg to Url to update that habit.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class UpdateHabitRequest
    {
        public static string Url { get { return "/habit/update"; } }
        
        public HabitMsg habitMsg;
    }
}
