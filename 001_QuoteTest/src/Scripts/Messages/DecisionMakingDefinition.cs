/*
 * Defines the decision-making messages: an entry with a decision text and per-principle scores,
 * plus create, fetch-history and delete requests with their replies. Each request names its
 * endpoint through a static Url. The history request carries no fields, and the create and delete
 * replies report only a boolean status.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Messages
{
    public class DecisionMakingDefinition
    {
        public class DecisionMakingEntry
        {
            public long id;
            public string decisionText;
            public long createdTimestamp;
            public List<OnePrincipleScore> scores;

            /// <summary>
            /// Totals the principle scores; for example, scores 3, -1 and 5 give 7. When
            /// IsNullOrEmpty reports the list, the method returns 0 without entering the loop.
            /// </summary>
            public int GetScore()
            {
                int score = 0;

                if (scores.IsNullOrEmpty())
                {
                    return score;
                }
                
                for (int i = 0; i < scores.Count; ++i)
                {
                    score += scores[i].score;
                }

                return score;
            }
        }

        public class OnePrincipleScore
        {
            public long principleId;
            public int score;

            public string principleText;
        }
        
        public class CreateDecisionEntryRequest
        {
            public DecisionMakingEntry newEntry;
            public static string Url
            {
                get => "/decision_making/create";
            }
        }
        
        public class CreateDecisionEntryResponse
        {
            public bool status;
        }
        
        public class FetchDecisionMakingHistoryRequest
        {
            public static string Url
            {
                get => "/decision_making/history";
            }
        }

        public class FetchDecisionMakingHistoryResponse
        {
            public List<DecisionMakingEntry> entries;
        }
        
        public class DeleteDecisionEntryRequest
        {
            public long decisionEntryId;
            
            public static string Url
            {
                get => "/decision_making/delete";
            }
        }

        public class DeleteDecisionEntryResponse
        {
            public bool status;
        }
    }
    
    
}
