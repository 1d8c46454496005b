/*
 * Request casting a vote flag on a comment, with its endpoint path.
 */
namespace QuoteTest.Scripts.Messages.Feed
{
    public class VoteOnCommentRequest
    {
        public long commentId;
        public int voteFlag; //2=Voted, 3 = Down

        public static string Url => "/feed/comment/vote"; 
    }
}
