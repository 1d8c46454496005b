/*
 * Tracks a timed schedule of experience rewards that build up while the app runs, and lets the
 * user claim them through the main server. On login, InitializeWithLoginResponse resets the
 * counters and listeners, hooks the one-second ticker and builds a sorted list of randomly timed
 * moments from the variable reward settings. Each tick advances an elapsed-seconds counter and
 * releases the earliest due moment into AccumulatedExperience, raising OnExperienceAvailable when
 * the pool goes from empty to non-empty. ClaimVaraibleReward sends the pooled amount to the server
 * and, on success, moves it into the user's experience and the daily total.
 */
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using static QuoteTest.Scripts.Messages.ProgressionDefinition;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuoteTest.Scripts.Models
{
    public class VariableRewardModel
    {
        /// <summary>
        /// One scheduled payout: the number of seconds since initialization at which it becomes
        /// due, and its base experience before the level multiplier is applied.
        /// </summary>
        private class RewardMoment
        {
            public int timestampInSeconds;
            public long experience;
        }

        public static VariableRewardModel Instance = new VariableRewardModel();

        /// <summary>
        /// Kept sorted by timestamp so the head is always the next due moment; OnTickOneSecond and
        /// ProgressForNextMoment only look at index 0.
        /// </summary>
        private List<RewardMoment> moments = new List<RewardMoment>();
        private int totalSecondsPassed;
        private bool isClaiming;

        public long AccumulatedExperience { get; private set; }

        public long ClaimedDailyExperience { get; private set; }

        public event EventHandler OnMeaningFullAction;

        public event EventHandler OnExperienceAvailable;

        public event EventHandler OnClaimedReward;

        private VariableRewardModel()
        {
        }

        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            totalSecondsPassed = 0;
            AccumulatedExperience = 0;

            // Dropping all subscribers means listeners have to subscribe again after each login.
            OnMeaningFullAction = null;
            OnExperienceAvailable = null;
            OnClaimedReward = null;

            // Removing before adding keeps a single ticker subscription when login runs more than
            // once.
            Ticker.Tick1Second -= OnTickOneSecond;
            Ticker.Tick1Second += OnTickOneSecond;

            ClaimedDailyExperience = loginResponse.claimedDailyExperience;

            InitializeMoments();
        }

        private void InitializeMoments()
        {
            moments.Clear();

            int offsetInSeconds = 0;
            int totalSeconds = 0;
            var rewardsInStages = AppMechanics.Instance.variableRewardSettings.rewards;
            // Users below maxLevelForEarlyRewards get the earlyRewards stage list instead of the
            // regular one.
            if (UserModel.Instance.UserLevel < AppMechanics.Instance.variableRewardSettings.maxLevelForEarlyRewards)
            {
                rewardsInStages = AppMechanics.Instance.variableRewardSettings.earlyRewards;
            }
            Random rnd = new Random();
            for (int i = 0; i < rewardsInStages.Count; i++)
            {
                OneVariableReward variableReward = rewardsInStages[i];
                totalSeconds += variableReward.durationInSeconds;

                for (int j = 0; j < variableReward.numOfMoments; j++)
                {
                    RewardMoment rewardMoment = new RewardMoment();
                    rewardMoment.experience = variableReward.expPerMoment;
                    // Stages are laid end to end. With stage A of 60 s and delay 10, then stage B
                    // of 120 s and delay 0, A's moments fall in [10, 60) and B's in [60, 180).
                    // Random.Next excludes the upper bound and requires the lower bound not to
                    // exceed it.
                    rewardMoment.timestampInSeconds = rnd.Next(offsetInSeconds + variableReward.delayInSeconds, totalSeconds);
                    moments.Add(rewardMoment);
                }

                offsetInSeconds += variableReward.durationInSeconds;
            }
            moments.Sort(CompareMoments);
        }

        public async Task<long> ClaimVaraibleReward()
        {
            // While a claim is in flight, further calls return 0 without sending a request.
            if (isClaiming)//still waiting from last claim
            {
                return 0;
            }
            isClaiming = true;

            ClaimVariableRewardRequest request = new ClaimVariableRewardRequest();
            request.experience = AccumulatedExperience;
            var response = await RestService.Instance.SendRequestToMainServer<ClaimVaraibleRewardResponse>(ClaimVariableRewardRequest.Url, request);
            if (response == null)
            {
                isClaiming = false;
                return 0;
            }

            // Subtracting the sent amount, rather than zeroing the pool, keeps any experience that
            // built up during the await.
            AccumulatedExperience -= request.experience;
            UserModel.Instance.AddExperience(request.experience, false);
            ClaimedDailyExperience += request.experience;

            isClaiming = false;

            OnClaimedReward?.Invoke(this, EventArgs.Empty);

            return request.experience;
        }

        private static int CompareMoments(RewardMoment rm1, RewardMoment rm2)
        {
            return rm1.timestampInSeconds.CompareTo(rm2.timestampInSeconds);
        }

        public bool ReachedMaxXpForToday => ClaimedDailyExperience >= AppMechanics.Instance.variableRewardSettings.maxExperiencePerDay;

        public bool HasSomethingToClaim => AccumulatedExperience > 0 && !ReachedMaxXpForToday;

        public void OnFinishedAction(VariableRewardAction variableRewardAction)
        {
            _ = HasSomethingToClaim;
        }

        public double ProgressForNextMoment
        {
            get
            {
                if (ReachedMaxXpForToday)
                {
                    return -1;
                }

                if (moments.IsNullOrEmpty())
                    return -1;
                // Timestamps count from initialization, so 30 elapsed seconds with the next moment
                // at 60 gives 0.5. The value -1 means there is nothing left to progress toward.
                return (double)totalSecondsPassed / moments[0].timestampInSeconds;
            }
        }

        private void OnTickOneSecond()
        {
            totalSecondsPassed++;

            if (moments.IsNullOrEmpty())
                return;
            if (moments[0].timestampInSeconds <= totalSecondsPassed)
            {
                long previousMomentSum = AccumulatedExperience;
                // Only one due moment is released per tick, so if several moments share a
                // timestamp the rest follow on later ticks.
                AccumulatedExperience += moments[0].experience * AppMechanics.Instance.variableRewardSettings.GetUserLevelMultiplier(UserModel.Instance.UserLevel);
                moments.RemoveAt(0);

                if (previousMomentSum == 0 && !ReachedMaxXpForToday)
                {
                    OnExperienceAvailable?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
