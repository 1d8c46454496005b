/*
 * Holds the state of a user's challenge period, its tasks and a discipline value. It also derives
 * what the discipline would become on failure, using the shared challenge settings.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.AppMechanics;

namespace QuoteTest.Scripts.Messages.UserChallenge
{
    public class UserChallengeMsg
    {
        public long startTimestamp;
        public long endTimestamp;
        public int numberOfFinishedChallenges;
        public int numberOfCompletedChallenges;
        public long xpReward;
        public int completedSubTasks;
        public int totalSubTasks;
        public int discipline;
        public List<UserTaskMsg> tasks;

        public double GetMyDisciplineProgress()
        {
            // The int discipline is widened to double unchanged.
            return this.discipline;
        }

        public double GetDisciplineIfFailed()
        {
            // Reads the settings from the AppMechanics singleton, so that singleton must be set
            // before this is called.
            ChallengeSettings challengeSettings = AppMechanics.AppMechanics.Instance.challengeSettings;
            // Adds disciplineDiffOnFail, then clamps the sum to the minimum and maximum. For
            // example, discipline 5, diff -10, min 0 and max 100 gives -5 and then 0. If min
            // exceeds max, min wins.
            return System.Math.Max(challengeSettings.minDiscipline, System.Math.Min(challengeSettings.maxDiscipline, this.discipline + challengeSettings.disciplineDiffOnFail));

        }
    }
}
