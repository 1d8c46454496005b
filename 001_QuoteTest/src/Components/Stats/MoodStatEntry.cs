namespace QuoteTest.Components.Stats
{
    public class MoodStatEntry
    {
        public System.DateTime Date;
        public int TotalScore;
        public int TotalChecks;

        public double AvgScore
        {
            // Double division, so before any AddScore call this returns NaN instead of throwing;
            // scores 3 and 5 give 8 / 2 = 4.0.
            get { return ((double) TotalScore) / ((double) TotalChecks); }
        }

        public MoodStatEntry(System.DateTime dateTime)
        {
            this.Date = dateTime;
        }

        public void AddScore(int score)
        {
            // Sum and count rise together, keeping AvgScore their running mean.
            TotalScore += score;
            TotalChecks++;
        }
    }
}
