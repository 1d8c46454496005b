/*
 * Journey milestone that is met when the mood principle's level reaches FirstParameter. The level
 * comes from PrincipleWrapper.CalculateLevel on every Progress or completion read.
 */
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journey.Implementations
{
    //Parameter 1: level
    public class ReachMoodPrincipleLevelMilestone : JourneyMilestoneWrapper
    {
        private const string ProgressPlaceholder = "{0}/{1}";
        public ReachMoodPrincipleLevelMilestone(JourneyMilestoneMsg journeyMilestoneMsg) : base(journeyMilestoneMsg) {}

        public override string Name => Settings.namePlaceholder.SwapPlaceholders(FirstParameter);

        public override string Progress => ProgressPlaceholder.SwapPlaceholders(GetMoodPrincipleLevel(), FirstParameter);
        
        protected override bool IsCompletedInternal() => GetMoodPrincipleLevel() >= FirstParameter;
       
        private int GetMoodPrincipleLevel()
        {
            // Without a mood principle the level counts as 0, which keeps the milestone incomplete
            // whenever FirstParameter is above 0.
            PrincipleWrapper moodPrincipleWrapper = PrinciplesModel.Instance.MoodPrincipleWrapper;
            if (moodPrincipleWrapper != null)
                return moodPrincipleWrapper.CalculateLevel();
            return 0;
        }
    }
}
