/*
 * Configures variable experience rewards: separate reward lists for early and later levels, a
 * multiplier table by level, and a daily experience cap. Only the multiplier lookup has logic
 * here.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class VariableRewardSettings
    {
        public List<OneVariableReward> earlyRewards;

        public int maxLevelForEarlyRewards;
        
        public List<OneVariableReward> rewards;

        public List<int> multipliersPerLevel;

        public long maxExperiencePerDay;

        /// <summary>
        /// Level 1 maps to the first entry, and levels past the end of the table reuse its last
        /// entry. A null or empty table, or a level of 0 or below, gives 1. Example with [1, 2, 3]:
        /// level 2 gives 2, level 10 gives 3, level 0 gives 1.
        /// </summary>
        public int GetUserLevelMultiplier(int userLevel)
        {
            if (multipliersPerLevel.IsNullOrEmpty())
            {
                return 1;
            }

            int effectiveLevel = userLevel - 1;
            if (effectiveLevel >= 0 && effectiveLevel < multipliersPerLevel.Count)
            {
                return multipliersPerLevel[effectiveLevel];
            }

            if (effectiveLevel >= multipliersPerLevel.Count)
            {
                return multipliersPerLevel[multipliersPerLevel.Count - 1];
            }

            return 1;
        }
    }

    public class OneVariableReward
    {
        public int numOfMoments;

        public int durationInSeconds;

        public int delayInSeconds;

        public int expPerMoment;
    }
}
