/*
 * Defines interest tracking: an update request lists seen quote and principle ids. The reply
 * returns the full interest state plus a diff, both as lists of scores keyed by master core value.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages
{
    public class UserInterestDefinition
    {
        public class InterestUpdateRequest
        {
            public static string Url => "/progression/interest/update";
            public List<long> quoteSeenIds;
            public List<long> principlesSeen;
        }

        public class OneInterestData
        {
            public double score;
            public string masterCoreValue;
        }

        public class UserInterestMsg
        {
            public List<OneInterestData> interests;
        }

        public class InterestUpdateResponse
        {
            public UserInterestDefinition.UserInterestMsg userInterest;
            public UserInterestDefinition.UserInterestMsg diff;
        }
    }
}
