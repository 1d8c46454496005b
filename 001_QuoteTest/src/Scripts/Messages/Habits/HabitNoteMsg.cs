/*
 * Wire shape of a habit note, copied field by field into HabitNoteWrapper.
 */
namespace QuoteTest.Scripts.Messages.Habits
{
    public class HabitNoteMsg
    {
        public long id;
        public long createdTimestamp;
        public string description;
        public int numOfComments;
        public int votes;
        public bool notePublic;
    }
}
