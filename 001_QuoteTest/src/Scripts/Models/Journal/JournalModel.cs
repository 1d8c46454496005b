/*
 * Builds the journal feed. It gathers reflections, attached quotes, habit notes and level-up
 * milestones from every principle, adds mood entries and completed journey milestones, sorts them
 * newest first, and puts a day separator ahead of each day's entries. The result is the entries
 * field itself, so each GetAllEntries call clears and refills the same list that earlier callers
 * hold. UpdateCurrentEntriesForDays takes a list in that shape and removes separators that have
 * nothing under them.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Journal
{
    public class JournalModel
    {
        public static JournalModel Instance = new JournalModel();
        public JournalSeparation CurrentSeparation;
        
        private readonly List<IJournalEntry> entries = new List<IJournalEntry>();

        private JournalModel() { }

        public List<IJournalEntry> GetAllEntries()
        {
            entries.Clear();
            foreach (PrincipleWrapper principleWrapper in PrinciplesModel.Instance.GetAllPrinciples())
            {
                if (principleWrapper.Reflections.Count > 0)
                    entries.AddRange(principleWrapper.Reflections);
                if (principleWrapper.AttachedQuotes.Count > 0)
                    entries.AddRange(principleWrapper.AttachedQuotes);
                foreach (HabitWrapper habitWrapper in principleWrapper.Habits)
                {
                    if (habitWrapper.Notes.Count > 0)
                        entries.AddRange(habitWrapper.Notes);
                    var habitMilestones = habitWrapper.GetLevelUpMilestones();
                    if (!habitMilestones.IsNullOrEmpty())
                        entries.AddRange(habitMilestones);
                }
            }

            entries.AddRange(MoodsModel.Instance.MoodEntries); 
            entries.AddRange(JourneyModel.Instance.GetCompletedMilestones());
            
            // Sorting must come before the separator pass, because that pass needs each day's
            // entries to sit next to each other.
            entries.Sort(CompareJournalEntryByCreatedTime);
            
            InsertSeparationByDays(entries);
            return entries;
        }

        /// <summary>
        /// Compares entry2 to entry1, which reverses the natural order, so List.Sort puts the
        /// newest entry first; entries with equal times end up in no defined order.
        /// </summary>
        public static int CompareJournalEntryByCreatedTime(IJournalEntry entry1, IJournalEntry entry2)
        {
            return entry2.GetTimeCreated().CompareTo(entry1.GetTimeCreated());
        }
        
        /// <summary>
        /// Inserts a separator wherever the day given by TimeUtil.GetDateZeroTime changes. Example:
        /// entries from days B, B, A become separator B, B, B, separator A, A, with Index values 0
        /// and 3.
        /// </summary>
        private void InsertSeparationByDays(IList<IJournalEntry> entries)
        {
            DateTime? previousEntryDate = null; 
            for (int i = 0; i < entries.Count; i++)
            {
                DateTime currentEntryDate = TimeUtil.GetDateZeroTime(entries[i].GetTimeCreated());

                bool shouldCreateSeparator = previousEntryDate == null || previousEntryDate != currentEntryDate;
                if (!shouldCreateSeparator) continue;
                
                previousEntryDate = currentEntryDate;
                entries.Insert(i, new JournalDateSeparatorEntry
                {
                    Time = previousEntryDate.Value,
                    Index = i,
                    JournalSeparation = JournalSeparation.Days,
                });
                // Steps past the entry that was shifted to i + 1, since it shares the separator's
                // day; the loop increment then reaches the next unseen entry.
                i++;
            }
        }

        /// <summary>
        /// Removes a separator when no entry follows it before the next separator or the end of the list, and refreshes
        /// each separator's Index to its current position.
        /// </summary>
        public void UpdateCurrentEntriesForDays(IList<IJournalEntry> journalEntries)
        {
            int lastSeparatorIndex = -1;
            int lastCount = 0;
            JournalDateSeparatorEntry lastSeparator = null;
            for (int i = 0; i < journalEntries.Count; i++)
            {
                if (journalEntries[i] is JournalDateSeparatorEntry separatorEntry)
                {
                    // The previous separator had no entries after it, so it is removed, and i
                    // steps back because the removal shifts the current separator down one place.
                    // Example: for separator A, separator B, entry, at i = 1 index 0 is removed, i
                    // becomes 0, and B gets Index 0.
                    if (lastSeparator != null && lastCount == 0 && lastSeparatorIndex >= 0)
                    {
                        journalEntries.RemoveAt(lastSeparatorIndex);
                        i--;
                    }

                    lastSeparator = separatorEntry;
                    lastSeparator.Index = i;
                    lastSeparatorIndex = i;
                    lastCount = 0;
                    continue;
                }

                // Entries before the first separator are counted too, but they never cause a
                // removal, because lastSeparator is still null.
                lastCount++;
            }

            // A trailing separator has no later separator to check it, so it is handled here.
            if (lastSeparator != null && lastCount == 0 && lastSeparatorIndex >= 0)
                journalEntries.RemoveAt(lastSeparatorIndex);
        }
    }
}
