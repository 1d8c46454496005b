/*
 * Base for every journey milestone: it copies the fields of a milestone message, leaves the name,
 * progress text and completion test to subclasses, and reports completion to JourneyModel.
 * ShouldMarkAsCompleted and MarkAsCompleted form the completion path: the first runs the subclass
 * test only for milestones not yet completed, and the second sets the flag, stamps the time and
 * notifies the model. Settings and AbsoluteMilestoneNumber both search the chapter list in the
 * AppMechanics journey settings. As an IJournalEntry, a milestone is dated by its last update
 * time.
 */
using System;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Models.Journal;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models.Journey
{
    public abstract class JourneyMilestoneWrapper : IJournalEntry
    {
        private MilestoneSettings milestoneSettings;
        public long Id { get; private set; }
        public bool IsCompleted { get; protected set; }
        public int ChapterNumber { get; private set; }
        public int MilestoneNumber { get; private set; }

        public int FirstParameter { get; private set; }
        public int SecondParameter { get; protected set; }
        public long LastUpdatedTimestamp { get; protected set; }
        public int MilestoneType { get; private set; }

        public abstract string Name { get; }
        public abstract string Progress { get; }

        public MilestoneSettings Settings
        {
            get
            {
                // The result is cached only once it is found, so a missing chapter or milestone
                // leaves it null and the search runs again on later reads.
                if (milestoneSettings == null)
                {
                    var chapterSettings =
                        AppMechanics.Instance.journeySettings.chapters.Find(c => c.number == ChapterNumber);
                    if (chapterSettings?.milestones != null)
                    {
                        milestoneSettings =
                            chapterSettings.milestones.Find(m => m.milestoneNumber == MilestoneNumber);
                    }
                }

                return milestoneSettings;
            }
        }

        public int AbsoluteMilestoneNumber
        {
            get
            {
                var milestoneNumber = 0;
                // Adds up the milestone counts of all earlier chapters, then adds this milestone's
                // number. With chapters 1 and 2 holding 3 and 4 milestones, milestone 2 of chapter
                // 3 gives 3 + 4 + 2 = 9. A chapter that is absent from the settings adds nothing.
                for (var i = 1; i < ChapterNumber; i++)
                {
                    var chapterSettings =
                        AppMechanics.Instance.journeySettings.chapters.Find(c => c.number == i);
                    if (chapterSettings != null)
                    {
                        milestoneNumber += chapterSettings.milestones.Count;
                    }
                }
                
                milestoneNumber += MilestoneNumber;
                return milestoneNumber;
            }
        }

        protected JourneyMilestoneWrapper(JourneyMilestoneMsg journeyMilestoneMsg)
        {
            Id = journeyMilestoneMsg.id;
            IsCompleted = journeyMilestoneMsg.completed;
            ChapterNumber = journeyMilestoneMsg.chapterNumber;
            MilestoneNumber = journeyMilestoneMsg.milestoneNumber;
            FirstParameter = journeyMilestoneMsg.firstParam;
            SecondParameter = journeyMilestoneMsg.secondParam;
            LastUpdatedTimestamp = journeyMilestoneMsg.lastUpdatedTimestamp;
            MilestoneType = journeyMilestoneMsg.type;
        }

        public bool ShouldMarkAsCompleted()
        {
            // An already completed milestone returns false without running the subclass test.
            if (IsCompleted)
            {
                return false;
            }
            
            return IsCompletedInternal();
        }

        protected abstract bool IsCompletedInternal();

        public void MarkAsCompleted()
        {
            // The flag and timestamp are set before JourneyModel is notified, so the model
            // receives the wrapper already in its completed state.
            IsCompleted = true;
            LastUpdatedTimestamp = TimeUtil.UtcNow();
            JourneyModel.Instance.MarkMilestoneAsCompleted(this);
        }

        public virtual void OnReflectedPrinciple()
        {
        }

        public static int CompareByMilestoneNumber(JourneyMilestoneWrapper m1, JourneyMilestoneWrapper m2)
        {
            return m1.MilestoneNumber.CompareTo(m2.MilestoneNumber);
        }

        public static int CompareByChapterAndMilestone(JourneyMilestoneWrapper m1, JourneyMilestoneWrapper m2)
        {
            // Sorts by chapter first, then by milestone within the chapter, so chapter 1 milestone
            // 5 comes before chapter 2 milestone 1.
            var comp = m1.ChapterNumber.CompareTo(m2.ChapterNumber);
            if (comp == 0)
            {
                comp = m1.MilestoneNumber.CompareTo(m2.MilestoneNumber);
            }
            return comp;
        }

        public DateTime GetTimeCreated()
        {
            return TimeUtil.UnixTimeStampToDateTime(LastUpdatedTimestamp);
        }
    }
}
