/*
 * Sends a claim and gets back a new UserChallengeMsg in newChallenge.
 */
namespace QuoteTest.Scripts.Messages.UserChallenge
{
    public class ClaimUserChallengeStateRequest
    {
        public static string Url => "/user_challenge/claim";
        public int dummyField;
    }

    public class ClaimUserChallengeStateResponse
    {
        public UserChallengeMsg newChallenge;
    }
}
