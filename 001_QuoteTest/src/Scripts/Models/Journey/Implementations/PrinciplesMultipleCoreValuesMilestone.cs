/*
 * Journey milestone that is met when the principles cover at least FirstParameter distinct core
 * values. Progress and completion both recount the distinct values from PrinciplesModel on each
 * read.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journey.Implementations
{
    //Parameter 1: number of different core values
    public class PrinciplesMultipleCoreValuesMilestone : JourneyMilestoneWrapper
    {
        private const string ProgressPlaceholder = "{0}/{1}";
        public PrinciplesMultipleCoreValuesMilestone(JourneyMilestoneMsg journeyMilestoneMsg) : base(journeyMilestoneMsg) { }

        public override string Name => Settings.namePlaceholder.SwapPlaceholders(FirstParameter);

        public override string Progress => ProgressPlaceholder.SwapPlaceholders(GetDifferentCoreValues(), FirstParameter);

        protected override bool IsCompletedInternal() => GetDifferentCoreValues() >= FirstParameter;
        
        private int GetDifferentCoreValues()
        {
            // The dictionary serves as a set: its keys are unique, so a repeated core value counts
            // once, compared by the default case-sensitive string comparison. Example: values X,
            // Y, X give 2.
            Dictionary<string, bool> coreValues = new Dictionary<string, bool>();
            foreach (PrincipleWrapper principleWrapper in PrinciplesModel.Instance.GetAllPrinciples())
            {
                coreValues.AddOrOverwrite(principleWrapper.CoreValue, true);
            }
            return coreValues.Count;
        }
    }
}
