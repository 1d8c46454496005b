/*
 * Request and reply for claiming a variable experience reward: the amount goes out as a long, and
 * a status flag comes back.
 */
namespace QuoteTest.Scripts.Messages
{
    public class ProgressionDefinition
    {
        public class ClaimVariableRewardRequest
        {
            public static string Url => "/progression/claim_variable_reward";
            public long experience;
        }

        public class ClaimVaraibleRewardResponse
        {
            public bool status;
        }
    }
}
