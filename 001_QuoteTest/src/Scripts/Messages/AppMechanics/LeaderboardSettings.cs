/*
 * A single enabled flag for the leaderboard, false when absent from JSON.
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class LeaderboardSettings
    {
        public bool enabled;
    }
}
