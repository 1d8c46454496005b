/*
 * Feature descriptions, premium feature ids and per-feature habit-count constraints. Configure
 * copies Features into a static map shared by all instances, and GetFeatureInfoById reads that
 * map. Lookups therefore reflect only the most recently configured object.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class FeatureInfos
    {
        public List<FeatureInfo> Features;
        public List<FeatureId> PremiumFeatures;
        public List<HabitConstraints> FeatureConstraintByHabits;
        /// <summary>
        /// Static, so it is shared across every FeatureInfos instance and outlives each one.
        /// </summary>
        private static Dictionary<FeatureId, FeatureInfo> allFeatureInfosMap = new Dictionary<FeatureId, FeatureInfo>();
        
        private static void AddToMap(FeatureInfo featureInfo)
        {
            // On a duplicate FeatureId, the first entry in Features wins; later entries are
            // skipped instead of throwing.
            if (!allFeatureInfosMap.ContainsKey(featureInfo.FeatureId))
            {
                allFeatureInfosMap.Add(featureInfo.FeatureId, featureInfo);
            }
        }
        
        /// <summary>
        /// Uses the indexer, so an id missing from the map throws KeyNotFoundException, including
        /// before Configure has run.
        /// </summary>
        public static FeatureInfo GetFeatureInfoById(FeatureId featureId)
        {
            return allFeatureInfosMap[featureId];
        }

        /// <summary>
        /// Returns null when IsNullOrEmpty reports no constraints, or when no entry matches the id.
        /// </summary>
        public HabitConstraints GetHabitConstraintsForFeature(FeatureId featureId)
        {
            if (FeatureConstraintByHabits.IsNullOrEmpty())
            {
                return null;
            }

            return FeatureConstraintByHabits.Find(f => f.FeatureId == featureId);
        }

        public void Configure()
        {
            // Clearing first drops features left from a previously configured object.
            allFeatureInfosMap.Clear();
            for (int i = 0; i < Features.Count; i++)
            {
                AddToMap(Features[i]);
            }
        }
    }

    public class FeatureInfo
    {
        public FeatureId FeatureId;
        public string Title;
        public string Description;
    }
    
    public class HabitConstraints
    {
        public FeatureId FeatureId;
        public int NumOfHabits;
    }

}
