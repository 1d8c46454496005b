/*
 * Numbers the two recommendation styles: 0 for ImFeelingLucky and 1 for Standard.
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
	public enum RecommendationStyle
	{
        ImFeelingLucky = 0,
        Standard = 1,
	}
}
