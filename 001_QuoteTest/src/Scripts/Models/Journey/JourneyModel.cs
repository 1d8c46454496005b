/*
 * Keeps the journey: milestones built from the login response, grouped into chapters, plus the
 * open milestone that is current. InitializeWithLoginResponse resets all state, builds and sorts
 * milestones and chapters, then subscribes to habit and principle events. Most events rerun
 * UpdateCurrentMilestone and raise MilestonesUpdated, while a principle reflection first lets
 * every milestone react through OnReflectedPrinciple. MarkMilestoneAsCompleted reports one
 * milestone to the server, then raises OnMilestoneCompleted.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Models.Journey.Implementations;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models.Journey
{
    public class JourneyModel
    {
        public static readonly JourneyModel Instance = new JourneyModel();
        
        /// <summary>
        /// InitializeWithLoginResponse sets both callbacks to null, so listeners must attach after
        /// it runs or they are dropped.
        /// </summary>
        public Action MilestonesUpdated;
        public Action<JourneyMilestoneWrapper> OnMilestoneCompleted;

        private readonly List<JourneyMilestoneWrapper> milestones = new List<JourneyMilestoneWrapper>();
        public readonly List<JourneyChapterWrapper>    ChapterWrappers = new List<JourneyChapterWrapper>();

        private JourneyModel() { }

        public JourneyMilestoneWrapper CurrentMilestone { get; private set; }
        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            MilestonesUpdated = null;
            OnMilestoneCompleted = null;
            milestones.Clear();
            ChapterWrappers.Clear();

            // With no journeyMsg or milestone list, milestones and chapters stay empty
            // (coming-soon chapters included), CurrentMilestone keeps its old value, and events
            // are still subscribed.
            if (loginResponse.journeyMsg?.allMilestones != null)
                InitializeMilestones(loginResponse.journeyMsg);
            Subscribe();
        }

        private void InitializeMilestones(JourneyMsg journeyMsg)
        {
            milestones.AddRange(journeyMsg.allMilestones.ConvertAll(JourneyMilestoneFactory.Create));
            milestones.RemoveAll(m => m == null);

            // Milestones are grouped by ChapterNumber before milestones is sorted, so each
            // chapter's list is in the order received.
            Dictionary<int, List<JourneyMilestoneWrapper>> milestonesPerChapter = new Dictionary<int, List<JourneyMilestoneWrapper>>();
            foreach (JourneyMilestoneWrapper milestoneWrapper in milestones)
            {
                if (!milestonesPerChapter.ContainsKey(milestoneWrapper.ChapterNumber))
                    milestonesPerChapter.Add(milestoneWrapper.ChapterNumber, new List<JourneyMilestoneWrapper>());
                milestonesPerChapter[milestoneWrapper.ChapterNumber].Add(milestoneWrapper);
            }

            foreach (KeyValuePair<int, List<JourneyMilestoneWrapper>> chapterMilestones in milestonesPerChapter)
                ChapterWrappers.Add(new JourneyChapterWrapper(chapterMilestones.Key, chapterMilestones.Value));

            // A comingSoon chapter from the app settings gets an empty wrapper only when no
            // milestone has already produced one for that number.
            foreach (ChapterSettings chapterSettings in QuoteTest.Scripts.Messages.AppMechanics.AppMechanics.Instance.journeySettings.chapters)
            {
                bool hasMilestonesInChapter = milestonesPerChapter.ContainsKey(chapterSettings.number);
                if (chapterSettings.comingSoon && !hasMilestonesInChapter)
                    ChapterWrappers.Add(new JourneyChapterWrapper(chapterSettings.number, new List<JourneyMilestoneWrapper>()));
            }
            
            // Milestones must be sorted before UpdateCurrentMilestone runs, because it picks the
            // first open milestone in list order.
            ChapterWrappers.Sort(JourneyChapterWrapper.CompareByChapterNumber);
            milestones.Sort(JourneyMilestoneWrapper.CompareByChapterAndMilestone);
            
            UpdateCurrentMilestone(true);
        }
        
        private void Subscribe()
        {
            HabitModel.Instance.OnHabitUpdated += OnHabitUpdated;
            HabitModel.Instance.OnHabitCreated += OnHabitCreated;
            HabitModel.Instance.OnHabitDeleted += OnHabitDeleted;

            PrinciplesModel.Instance.PrincipleReflected += OnPrincipleReflect;
            PrinciplesModel.Instance.PrincipleAdded += OnPrincipleAdded;
            PrinciplesModel.Instance.PrincipleEdited += OnPrincipleEdited;
            PrinciplesModel.Instance.OnDeletedList += OnDeletedPrincipleList;
            PrinciplesModel.Instance.OnPrincipleDeleted += OnPrincipleDeleted;
            PrinciplesModel.Instance.OnNoteAdded += OnNoteAdded;
        }

        private void OnNoteAdded(PrincipleReflectionWrapper obj) => TriggerUpdateMilestones();
        private void OnPrincipleDeleted(PrincipleWrapper obj) => TriggerUpdateMilestones();
        private void OnDeletedPrincipleList(PrincipleListWrapper obj) => TriggerUpdateMilestones();
        private void OnPrincipleEdited() => TriggerUpdateMilestones();

        /// <summary>
        /// Walks milestones in sorted order and skips completed ones. An open milestone whose
        /// condition holds is marked and passed over when marking is allowed; otherwise it becomes
        /// current unmarked. The first open milestone whose condition fails becomes current.
        /// Marking is allowed when checkTutorialCompleted is false or the ShowJourney step is done.
        /// If no open milestone stops the walk, CurrentMilestone keeps its previous value.
        /// </summary>
        public void UpdateCurrentMilestone(bool checkTutorialCompleted = true)
        {
            bool shouldMarkOnFinishTutorial = !checkTutorialCompleted || TutorialModel.Instance.IsCompleted(TutorialStepType.ShowJourney);
            for (int i = 0; i < milestones.Count; i++)
            {
                JourneyMilestoneWrapper milestone = milestones[i];
                if (milestone.IsCompleted) continue;

                // Example: with the tutorial done and milestones [completed, condition met,
                // condition unmet], the second is marked and the third becomes current. Before the
                // tutorial is done, the second becomes current without being marked.
                if (milestone.ShouldMarkAsCompleted())
                {
                    if (shouldMarkOnFinishTutorial)
                    {
                        milestone.MarkAsCompleted();
                        continue;
                    }
                    CurrentMilestone = milestone;
                    return;
                }

                CurrentMilestone = milestone;
                return;
            }
        }

        /// <summary>
        /// Builds a new list on each call, in chapter and milestone order; JournalModel merges it
        /// into its feed.
        /// </summary>
        public List<JourneyMilestoneWrapper> GetCompletedMilestones()
        {
            List<JourneyMilestoneWrapper> completedMilestones = new List<JourneyMilestoneWrapper>();
            foreach (JourneyMilestoneWrapper milestoneWrapper in milestones)
            {
                if (milestoneWrapper.IsCompleted)
                    completedMilestones.Add(milestoneWrapper);
            }
            return completedMilestones;
        }

        /// <summary>
        /// Sends the milestone's Id to the server and raises OnMilestoneCompleted only after the
        /// awaited request finishes; the response is not inspected. Because the method is async
        /// void, callers cannot await it or tell when the callback fires.
        /// </summary>
        public async void MarkMilestoneAsCompleted(JourneyMilestoneWrapper journeyMilestoneWrapper)
        {
            MarkJourneyMilestoneCompletedRequest request = new MarkJourneyMilestoneCompletedRequest
            {
                id = journeyMilestoneWrapper.Id,
            };
            await RestService.Instance.SendRequestToMainServer<MarkJourneyMilestoneCompletedResponse>("/journey/milestone/mark_complete", request);
            OnMilestoneCompleted?.Invoke(journeyMilestoneWrapper);
        }

        private void OnHabitUpdated(HabitWrapper habitWrapper)
        {
            TriggerUpdateMilestones();
        }

        /// <summary>
        /// Every milestone hears about the reflection first, so ReflectForXDaysMilestone can raise
        /// its day count before UpdateCurrentMilestone checks completion. Reversing the order would
        /// leave that milestone unchecked until the next update.
        /// </summary>
        private void OnPrincipleReflect()
        {
            foreach (JourneyMilestoneWrapper milestone in milestones)
                milestone.OnReflectedPrinciple();

            UpdateCurrentMilestone(true);
            MilestonesUpdated?.Invoke();
        }

        private void OnHabitDeleted(HabitWrapper obj) => TriggerUpdateMilestones();
        private void OnPrincipleAdded(PrincipleWrapper obj) => TriggerUpdateMilestones();
        private void OnHabitCreated(HabitWrapper obj) => TriggerUpdateMilestones();

        /// <summary>
        /// Used by the handlers that ignore their event arguments: it recomputes the current
        /// milestone with the tutorial check, then notifies listeners.
        /// </summary>
        private void TriggerUpdateMilestones()
        {
            UpdateCurrentMilestone();
            MilestonesUpdated?.Invoke();
        }
    }
}
