/*
 * Asks for the current challenge state, with an unlock flag, and receives the full
 * UserChallengeMsg.
 */
namespace QuoteTest.Scripts.Messages.UserChallenge
{
    public class FetchUserChallengeStateRequest
    {
        public static string Url => "/user_challenge/fetch_state";
        public int dummyField;
        public bool unlock;
    }

    public class FetchUserChallengeStateResponse
    {
        public UserChallengeMsg userChallengeMsg;
    }
}
