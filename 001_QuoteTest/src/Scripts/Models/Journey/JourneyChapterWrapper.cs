/*
 * Holds one journey chapter's milestone wrappers in milestone-number order and lazily finds the
 * chapter's settings by number in the shared AppMechanics journey settings, while
 * CompareByChapterNumber sorts chapters the same way.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.AppMechanics;

namespace QuoteTest.Scripts.Models.Journey
{
    public class JourneyChapterWrapper
    {
        private ChapterSettings settings;
        public List<JourneyMilestoneWrapper> Milestones { get; private set; }
        public int ChapterNumber { get; private set; }

        public ChapterSettings Settings
        {
            get
            {
                // The field is set only when a chapter with this number is found, so a failed
                // search repeats on every later read.
                if (settings == null)
                {
                    settings = AppMechanics.Instance.journeySettings.chapters.Find(c => c.number == ChapterNumber);
                }

                return settings;
            }
        }

        public JourneyChapterWrapper(int chapterNumber, List<JourneyMilestoneWrapper> milestones)
        {
            ChapterNumber = chapterNumber;
            Milestones = milestones;
            // Milestones is the caller's own list object, so this sort reorders the caller's list
            // too.
            Milestones.Sort(JourneyMilestoneWrapper.CompareByMilestoneNumber);
        }

        
        public static int CompareByChapterNumber(JourneyChapterWrapper c1, JourneyChapterWrapper c2)
        {
            return c1.ChapterNumber.CompareTo(c2.ChapterNumber);
        }
    }
}
