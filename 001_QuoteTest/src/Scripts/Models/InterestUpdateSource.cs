/*
 * Numbers, starting from 0, the three actions that can update a user's interests.
 */
namespace QuoteTest.Scripts.Models
{
    public enum InterestUpdateSource
    {
        LikeQuote = 0,
        CompleteHabit = 1,
        AddPrincipleNote = 2,
    }
}
