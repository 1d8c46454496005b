/*
 * Numbers, from 0 to 19 with no gaps, the user actions that a variable reward is tied to.
 */
using static QuoteTest.Scripts.Messages.ApplicationDefinition;

namespace QuoteTest.Scripts.Models
{
    /// <summary>
    /// Because the values are explicit, casting a stored int back to this enum gives the same
    /// action regardless of the order of the members.
    /// </summary>
    public enum VariableRewardAction
	{
		AddPrinciple = 0,
		AddNoteOnPrinciple = 1,
		ReflectOnPrinciple = 2,
		CreateQuote = 3,
		ShareQuote = 4,
        FinishDailyInspiration = 5,
        DecisionMaking = 6,
        LevelUpPrinciple = 7,
        LikeQuote = 8,
        AddQuote = 9,
        BrowsingQuoteContent = 10,
        BrowseHallOfFameList = 11,
        WisdomCornerSearch = 12,
        PostOnFeed = 13,
        CommentOnFeed = 14,
        VoteOnFeedPost = 15,
        VoteOnFeedComment = 16,
        BrowseFeed = 17,
        CreateHabit = 18,
        UpdateHabit = 19,
	}
}
