/*
 * Numbers the four decision-making steps from 0 to 3.
 */
namespace QuoteTest.Components.Popups.DecisionMaking
{
    public enum DecisionStep
    {
        IntroDecision = 0,
        ChosingPrincipleList = 1,
        ValidatePrinciple = 2,
        Results = 3,
    }
}
