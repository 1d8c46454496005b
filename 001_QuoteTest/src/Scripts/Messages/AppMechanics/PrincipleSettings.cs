/*
 * Principle configuration plus a level table in which each entry in levels is the experience
 * needed to pass that level. The level methods work on running sums of that list. CalculateLevel
 * finds the level for an experience total, and GetLevelProgress uses GetExperienceCapForLevel to
 * place that total within its level.
 */
using System;
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class PrincipleSettings
    {
        public List<long> levels = new List<long>()
        {
            1,3,7,15,36,80,170,350
        };
        public long principleReflectionTimeDuration = (long) TimeSpan.FromHours(24).TotalMilliseconds;
        public int reflectPrinciplePoints = 1;
        public int MaxPrinciplesForFreeUser;
        public bool enabledBackgroundAnimations;
        public int editWindowInHours;
        public int minReflectionLength;
        public long maxSentimentValuePerReflection = 10;
        public bool enabledRecommendationPrinciples;
        public int minAndroidVersionForBgAnimation;
        public RecommendationStyle recommendationStyle;

        public int GetMaxLevel()
        {
            return levels.Count;
        }

        /// <summary>
        /// Returns the first 1-based level whose cumulative requirement exceeds experience. With
        /// the list as initialized here, the totals are 1, 4, 11, 26, and so on: 0 gives level 1, 5
        /// gives level 3, and 662 or more gives 8. An empty list gives 0.
        /// </summary>
        public int CalculateLevel(long experience)
        {
            long experiencePointsReq = 0;
            for (var i = 0; i < levels.Count; i++)
            {
                var experienceReq = levels[i];
                experiencePointsReq += experienceReq;
                if (experience < experiencePointsReq)
                {
                    return i + 1;
                }
            }
 
            return levels.Count;
        }
        
        /// <summary>
        /// Below the top level, returns the sum of the first level entries, for example 4 for level
        /// 2 with the initial list.
        /// </summary>
        public long GetExperienceCapForLevel(int level)
        {
            if (level == GetMaxLevel())
            {
                return levels[levels.Count - 1];
            }
            
            long experiencePointsReq = 0;
            for (var i = 0; i < level; i++)
            {
                experiencePointsReq += (long) levels[i];
            }

            return experiencePointsReq;
        }

        /// <summary>
        /// With the initial list, 5 experience is level 3. The caps are 4 and 11, so progress is (5
        /// - 4) / 7, about 0.14. The top level reports 1.
        /// </summary>
        public double GetLevelProgress(long experience)
        {
            var currentLevel = CalculateLevel(experience);
            if (currentLevel == GetMaxLevel())
            {
                return 1;
            }
            
            if (experience == 0)
            {
                return 0;
            }
            
            var experienceCapForCurrentLevel = GetExperienceCapForLevel(currentLevel - 1);
            var maxExperienceForCurrentLevel = GetExperienceCapForLevel(currentLevel) - experienceCapForCurrentLevel;
            return (double) (experience - experienceCapForCurrentLevel) / maxExperienceForCurrentLevel;
        }
    }
}
