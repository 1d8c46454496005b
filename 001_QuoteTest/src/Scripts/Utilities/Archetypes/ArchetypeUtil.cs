/*
 * Picks the configured archetype that best matches a set of chart entries and builds
 * platform-specific archetype image paths. FindArchetype creates one counter per archetype from
 * AppMechanics. Each entry adds its value to every archetype whose MasterCoreValues contain the
 * entry's label. The counters are then sorted in descending order so the highest total comes
 * first. Unlock state is delegated to the life-chart rule in PrincipleUtil.
 */
using System.Collections.Generic;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Principles;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Archetypes
{
    public static class ArchetypeUtil
    {
        public static bool IsArchetypeUnlocked(IList<PrincipleWrapper> lifePrinciples)
        {
            return PrincipleUtil.IsLifeChartUnlocked(lifePrinciples);
        }

        public static string GetArchetypeImageSource(ArchetypeData archetype)
        {
            // On iOS the image id is prefixed with the "archetypes/" folder; other platforms use
            // the bare id.
            if (Device.RuntimePlatform == "iOS")
            {
                return "archetypes/" + archetype.ImageId;
            }
            else
            {
                return archetype.ImageId;
            }
        }

        /// <summary>
        /// Example: entries A=3 and B=2, archetype X lists [A] and Y lists [A,B]. X totals 3 and Y
        /// totals 5, so Y is returned. If no label matches, every count is 0 and some archetype is
        /// still returned; null comes back only when none are configured.
        /// </summary>
        public static ArchetypeData FindArchetype(List<ChartEntry> entries)
        {
            List<ArchetypeCounter> archetypeCounters = new List<ArchetypeCounter>();

            for (var j = 0; j < AppMechanics.Instance.archetypeSettings.Archetypes.Count; j++)
            {
                ArchetypeData archetype = AppMechanics.Instance.archetypeSettings.Archetypes[j];
                archetypeCounters.Add(new ArchetypeCounter(){Archetype = archetype});
            }
            
            for (var i = 0; i < entries.Count; i++)
            {
                ChartEntry entry = entries[i];
                for (var j = 0; j < archetypeCounters.Count; j++)
                {
                    ArchetypeCounter archetypeCounter = archetypeCounters[j];
                    if (archetypeCounter.Archetype.MasterCoreValues.Contains(entry.LabelText))
                    {
                        // One entry can match several archetypes, and each of them receives the
                        // full value.
                        archetypeCounter.count += entry.Value;
                    }
                }
            }

            // List.Sort is not stable, so which archetype wins among equal counts is not
            // guaranteed.
            archetypeCounters.Sort(Compare);

            if (archetypeCounters.Count > 0)
            {
                return archetypeCounters[0].Archetype;
            }

            return null;
        }

        public static int Compare(ArchetypeCounter ac1, ArchetypeCounter ac2)
        {
            // The arguments are compared in reverse, which makes the sort descending by count.
            return ac2.count.CompareTo(ac1.count);
        }
    }

    /// <summary>
    /// Scratch accumulator that pairs an archetype with its running total during FindArchetype.
    /// </summary>
    public class ArchetypeCounter
    {
        public ArchetypeData Archetype;
        public double count;
    }
}
