/*
 * Journey milestone that is met after reflecting on FirstParameter separate days. SecondParameter
 * stores the days counted so far and LastUpdatedTimestamp stores when the last day was counted.
 * Progress is kept rather than recomputed and moves only through OnReflectedPrinciple.
 */
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journey.Implementations
{
    //Parameter 1: number of days
    //Parameter 2: number of days reflected
    public class ReflectForXDaysMilestone : JourneyMilestoneWrapper
    {
        private const string ProgressPlaceholder = "{0}/{1}";
        public ReflectForXDaysMilestone(JourneyMilestoneMsg journeyMilestoneMsg) : base(journeyMilestoneMsg) { }

        public override string Name => Settings.namePlaceholder.SwapPlaceholders(FirstParameter);
        public override string Progress => ProgressPlaceholder.SwapPlaceholders(SecondParameter, FirstParameter);
        
        protected override bool IsCompletedInternal() => SecondParameter >= FirstParameter;

        public override void OnReflectedPrinciple()
        {
            base.OnReflectedPrinciple();
            // Once the target is reached, further reflections leave the counter and timestamp
            // untouched.
            if (IsCompleted) return;
            
            // At most one day is counted per day: a second reflection on the same day finds
            // matching dates and changes nothing. Days need not be consecutive, since any day
            // other than the last counted one adds 1.
            var lastUpdatedTimeZeroed = TimeUtil.GetDateZeroTime(TimeUtil.UnixTimeStampToDateTime(LastUpdatedTimestamp));
            var nowTimeZeroed = TimeUtil.GetTodayMidnight();
            if (lastUpdatedTimeZeroed != nowTimeZeroed)
            {
                LastUpdatedTimestamp = TimeUtil.UtcNow();
                SecondParameter++;
            }
        }
    }
}
