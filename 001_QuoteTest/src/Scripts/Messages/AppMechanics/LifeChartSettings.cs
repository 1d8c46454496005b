/*
 * Plain deserialized values for the life chart: weights per principle, quote, habit and note
 * event, a minimum read time, a minimum principle count, a random seed and update-display flags.
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class LifeChartSettings
    {
        public double principleMinValue;
        public double principleValue;
        public double quoteSeenValue;
        public double quoteLikedValue;
        public double dailyQuoteSeen;
        public double principleSeen;
        public long minTimeForQuoteRead;
        public int minPrinciplesForChart;
        public int lifeChartLockedRandomSeed;
        public bool interestShowUpdateIfChartLocked;
        public double habitCompletedValue;
        public double addedNoteValue;
        public bool showInterestUpdateOnePerSession;
    }
}
