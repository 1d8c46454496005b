/*
 * Score range bounds; maxScore defaults to 10 and minScore to 0 when absent from JSON.
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class DecisionMakingSettings
    {
        public int minScore;
        public int maxScore = 10;
    }
}
