/*
 * One challenge task: its numeric type and its progress toward maxProgress.
 */
namespace QuoteTest.Scripts.Messages.UserChallenge
{

    public class UserTaskMsg
    {
        public int type;
        public int progress;
        public int maxProgress;
    }
}
