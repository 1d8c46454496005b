/*
 * Chooses which principles the reflect popup shows and in what order. Each entry point sorts all
 * principles with ComparePrinciples, then trims the list before handing it to ReflectPopup.Show.
 * The trim keeps only reflectable principles, or a single principle for a habit execution, or a
 * run that starts at a chosen principle. GetReflectHabit separately finds the habit flagged as the
 * reflect principle under the mood principle.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.ReflectPopup;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Scripts.Utilities
{
    public class ReflectUtil
    {
        public static HabitWrapper GetReflectHabit()
        {
            // Returns null when there is no mood principle or when none of its habits is flagged.
            PrincipleWrapper principleWrapper = PrinciplesModel.Instance.MoodPrincipleWrapper;
            if (principleWrapper == null)
            { 
                return null;
            }

            foreach (HabitWrapper habitWrapper in principleWrapper.Habits)
            {
                if (habitWrapper.IsReflectPrinciple)
                {
                    return habitWrapper;
                }
            }

            return null;
        }

        public static async Task TryToReflect(bool onlyEligbleForFullReflect = true)
        {
            List<PrincipleWrapper> sortedPrinciples = GetAllPrinciplesSortedByReflectionTime();

            if (onlyEligbleForFullReflect)
            {
                // After this filter an empty list means nothing is left to reflect on, so a toast
                // shows instead of the popup.
                sortedPrinciples.RemoveAll(p => !p.CanReflect());
            }

            if (sortedPrinciples.Count > 0)
            {
                await ReflectPopup.Show(sortedPrinciples);
            }
            else
            {
                await Toast.ShowSucces("Well done, you reflected on all principles! Come back tomorrow.");
            }
        }

        public static async Task TryReflectHabitExecution(HabitWrapper habitWrapper, DateTime dateTime)
        {
            List<PrincipleWrapper> sortedPrinciples = GetAllPrinciplesSortedByReflectionTime();

            if (sortedPrinciples.Count > 0) {
                // Only show 1 principle when reflecting habits
                sortedPrinciples = sortedPrinciples.GetRange(0, 1);
            }

            // The popup is shown even with an empty list, unlike the other entry points.
            await ReflectPopup.Show(sortedPrinciples, habitWrapper, dateTime);
        }

        public static async Task TryToReflect(PrincipleWrapper firstToShow)
        {
            List<PrincipleWrapper> sortedPrinciples = GetAllPrinciplesSortedByReflectionTime();

            if (sortedPrinciples.Count > 0)
            {
                int firstPrincipleIndex = sortedPrinciples.FindIndex(p => p.Id == firstToShow.Id);

                // A principle not found in the model shows nothing.
                if (firstPrincipleIndex < 0) 
                {
                    return; 
                }

                List<PrincipleWrapper> allPrinciples = sortedPrinciples;
                sortedPrinciples = new List<PrincipleWrapper>();

                // Reflectable principles sort first, so this loop takes the reflectable run from
                // firstToShow onward and stops at the first one that cannot reflect. A firstToShow
                // that cannot reflect instead takes everything from its index to the end.
                if (firstToShow.CanReflect())
                {
                    for (int i = firstPrincipleIndex; i < allPrinciples.Count; i++) 
                    {
                        PrincipleWrapper wrapper = allPrinciples[i];
                        if (!wrapper.CanReflect()) 
                        { 
                            break; 
                        }

                        sortedPrinciples.Add(wrapper);
                    }
                }
                else
                {
                    sortedPrinciples.AddRange(allPrinciples.GetRange(firstPrincipleIndex, allPrinciples.Count - firstPrincipleIndex));
                }

                await ReflectPopup.Show(sortedPrinciples);
            }
        }

        public static List<PrincipleWrapper> GetAllPrinciplesSortedByReflectionTime()
        {
            List<PrincipleWrapper> principles = PrinciplesModel.Instance.GetAllPrinciples();

            principles.Sort(ComparePrinciples);

            return principles;
        }

        public static bool HasPrincipleForReflection()
        {
            List<PrincipleWrapper> principles = PrinciplesModel.Instance.GetAllPrinciples();

            for (int i = 0; i < principles.Count; i++)
            {
                if (principles[i].CanReflect())
                { return true; }
            }

            return false;
        }

        private static int ComparePrinciples(PrincipleWrapper p1, PrincipleWrapper p2)
        {
            // if p1 < p2 then return -1
            // if p1 == p2 then return 0
            // if p1 > p2 then return 1

            int result;

            // Ordering puts reflectable principles first (the arguments are swapped so true sorts
            // first), then unskipped before skipped, then skipped ones by earlier skip time, and
            // otherwise by earlier LastReflectedTime.
            result = p2.CanReflect().CompareTo(p1.CanReflect());

            if (result != 0)
            { return result; }

            result = p1.IsSkipped().CompareTo(p2.IsSkipped());

            if (result != 0)
            { return result; }

            if (result == 0 && p1.IsSkipped())
            {
                // Reached only when both principles are skipped, since the previous comparison
                // returned 0.
                return p1.GetSkipTimestamp().CompareTo(p2.GetSkipTimestamp());
            }

            // E.g. two reflectable, unskipped principles last reflected at times t1 < t2: the one
            // at t1 comes first.
            return p1.LastReflectedTime.CompareTo(p2.LastReflectedTime);
        }
    }
}
