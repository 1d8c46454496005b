/*
 * Configures user levels and level rewards. `levels` gives the experience each level takes, and
 * running sums of it give the level thresholds; `rewards` gives each level's free and premium
 * bundles. The methods work out the level for an experience total, progress within that level,
 * where a feature unlocks and how many principle slots are granted. Configure copies each reward's
 * level and its free or premium status into its bundles.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class UserLevelSettings
    {
        /// <summary>
        /// Entry i is the experience needed within level i+1, not a running total; the number of
        /// entries is the maximum level.
        /// </summary>
        public List<long> levels;

        public List<LevelRewardSettings> rewards = new List<LevelRewardSettings>();

        /// <summary>
        /// Linear search on each reward's level field; returns null when the list is null, empty or
        /// has no match.
        /// </summary>
        public LevelRewardSettings GetRewardForLevel(int level)
        {
            if (rewards.IsNullOrEmpty())
            {
                return null;
            }

            for (int i = 0; i < rewards.Count; i++)
            {
                LevelRewardSettings reward = rewards[i];
                if (reward.level == level)
                {
                    return reward;
                }
            }

            return null;
        }

        public void Configure()
        {
            if (rewards.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < rewards.Count; i++)
            {
                LevelRewardSettings reward = rewards[i];
                if (reward.freeBundle != null)
                {
                    reward.freeBundle.level = reward.level;
                    reward.freeBundle.isPremium = false;
                }

                if (reward.premiumBundle != null)
                {
                    reward.premiumBundle.level = reward.level;
                    reward.premiumBundle.isPremium = true;
                }
            }
        }

        public int GetMaxLevel()
        {
            return levels.Count;
        }

        /// <summary>
        /// Returns the 1-based level whose running threshold first exceeds the experience. Example
        /// with levels [100, 200, 300]: 50 gives 1, 150 gives 2, 599 gives 3, and 600 or more stays
        /// at 3. An empty list gives 0.
        /// </summary>
        public int CalculateLevel(long experience)
        {
            long levelCapCandidate = 0;
            for (int i = 0; i < levels.Count; i++)
            {
                long expCapForLevel = levels[i];
                levelCapCandidate += expCapForLevel;
                if (experience < levelCapCandidate)
                {
                    return i + 1;
                }
            }

            return levels.Count;
        }
        
        /// <summary>
        /// Returns the running sum of the first `level` entries, except at the maximum level, where
        /// only the last entry is returned. Example with [100, 200, 300]: level 0 gives 0, level 1
        /// gives 100, level 2 gives 300, level 3 gives 300.
        /// </summary>
        public long GetExperienceCapForLevel(int level)
        {
            if (level == GetMaxLevel())
            {
                return levels[levels.Count - 1];
            }
            
            long capCandidate = 0;
            for (int i = 0; i < level; i++)
            {
                capCandidate += levels[i];
            }

            return capCandidate;
        }

        /// <summary>
        /// Returns the fraction of the current level already earned. Example with [100, 200, 300]
        /// and 150 experience: level 2, previous cap 100, cap 300, so (150 − 100) / 200 = 0.25. The
        /// maximum level always gives 1, and 0 experience gives 0.
        /// </summary>
        public double GetLevelProgress(long experience)
        {
            int level = CalculateLevel(experience);
            if (level == GetMaxLevel())
            {
                return 1;
            }

            if (experience == 0)
            {
                return 0;
            }
            
            long prevLevelExpCap = GetExperienceCapForLevel(level - 1);
            long levelCap = GetExperienceCapForLevel(level);
            long levelCapDif = levelCap - prevLevelExpCap;
            return ((double) experience - prevLevelExpCap) / levelCapDif;
        }

        /// <summary>
        /// The reported level is the reward's list position plus one, not its level field. The free
        /// bundle is checked before the premium one, and a feature found nowhere gives Level 0.
        /// </summary>
        public FeatureUnlockInfo FindUnlockInfo(FeatureId featureId)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                LevelRewardSettings reward = rewards[i];
                if (reward.freeBundle != null && reward.freeBundle.newFeatures != null &&
                    reward.freeBundle.newFeatures.Contains(featureId))
                {
                    return new FeatureUnlockInfo
                    {
                        Level = i + 1,
                        IsPremium = false,
                        FeatureId = featureId
                    };
                }

                if (reward.premiumBundle != null && reward.premiumBundle.newFeatures != null &&
                    reward.premiumBundle.newFeatures.Contains(featureId))
                {
                    return new FeatureUnlockInfo
                    {
                        Level = i + 1,
                        IsPremium = true,
                        FeatureId = featureId
                    };
                }
            }

            return new FeatureUnlockInfo
            {
                Level = 0,
                IsPremium = false,
                FeatureId = featureId
            };
        }

        /// <summary>
        /// Adds up principle slots from the first userLevel rewards in list order, counting premium
        /// bundles only for premium users. Example: at level 2, with one free and one premium slot
        /// per reward, a free user gets 2 and a premium user gets 4.
        /// </summary>
        public int GetNumOfPrinciplesSlots(long experience, bool isPremium)
        {
            int userLevel = CalculateLevel(experience);
            int numOfSlots = 0;
            for (int i = 0; i < userLevel && i < rewards.Count; i++)
            {
                LevelRewardSettings rewardForLevel = rewards[i];
                if (rewardForLevel.freeBundle != null)
                {
                    numOfSlots += rewardForLevel.freeBundle.principleSlots;
                }

                if (isPremium && rewardForLevel.premiumBundle != null)
                {
                    numOfSlots += rewardForLevel.premiumBundle.principleSlots;
                }
            }

            return numOfSlots;
        }
    }

    public class FeatureUnlockInfo
    {
        public FeatureId FeatureId;
        public int Level;
        public bool IsPremium;
    }

    public class LevelRewardSettings
    {
        public int level;
        public RewardBundle freeBundle;
        public RewardBundle premiumBundle;
    }

    public class RewardBundle
    {
        public List<FeatureId> newFeatures;

        public int principleSlots;
        public string bundleTitle;

        /// <summary>
        /// Null until Configure copies the owning reward's level and its free or premium status
        /// into the bundle.
        /// </summary>
        public int? level;
        public bool? isPremium;
    }
}
