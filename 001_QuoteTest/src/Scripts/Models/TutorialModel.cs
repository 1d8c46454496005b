/*
 * Tracks tutorial progress for the session: the steps the server still lists as uncompleted, and
 * the tutorial step objects currently running, keyed by step type. Initialize must run after login
 * before IsCompleted gives real answers. CompleteTutorialStep reports a step to the server,
 * analytics and the OnTutorialCompleted callback once, while the active-step methods only record
 * which steps are running and dispose them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using static QuoteTest.Scripts.Messages.TutorialDefinition;
using QuoteTest.Scripts.Models.TutorialStep;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models
{
    public class TutorialModel
    {
        public static TutorialModel Instance = new TutorialModel();
        
        private TutorialModel()
        {
            
        }

        private List<TutorialStepType> uncompletedSteps;
        
        /// <summary>
        /// A plain delegate field rather than an event, so assigning replaces every handler;
        /// Initialize resets it to null.
        /// </summary>
        public Action<TutorialStepType> OnTutorialCompleted;
        
        public void Initialize(LoginResponse response)
        {
            uncompletedSteps = new List<TutorialStepType>();
            
            for (int i = 0; i < response.uncompletedTutorialSteps.Count; i++)
            {
                // Server step ids are cast straight to the enum with no range check.
                TutorialStepType item = (TutorialStepType)response.uncompletedTutorialSteps[i];
                uncompletedSteps.Add(item);
            }

            OnTutorialCompleted = null;
        }

        /// <summary>
        /// One running step per type; StartTutorial replaces any step already stored for the same
        /// type.
        /// </summary>
        private Dictionary<TutorialStepType, BaseTutorialStep> activeTutorialSteps = new Dictionary<TutorialStepType, BaseTutorialStep>();

        public bool IsActive(BaseTutorialStep baseTutorialStep)
        {
            return activeTutorialSteps.ContainsKey(baseTutorialStep.TutorialStepType);
        }

        public void StartTutorial(BaseTutorialStep tutorialStep)
        {
            activeTutorialSteps.AddOrOverwrite(tutorialStep.TutorialStepType, tutorialStep);
        }
        
        public bool IsCompleted(TutorialStepType stepType)
        {
            // True when the list is null or empty, so before Initialize, or once all steps are
            // done, every step counts as completed.
            return uncompletedSteps.IsNullOrEmpty() || !uncompletedSteps.Contains(stepType);
        }

        public void DisposeAllActiveTutorials()
        {
            try
            {
                // Iterates a copy of the values so the dictionary can change while steps are
                // disposed; an exception ends the loop, skips the Clear and is only reported to
                // analytics.
                foreach (BaseTutorialStep baseTutorialStep in activeTutorialSteps.Values.ToList())
                {
                    baseTutorialStep.Dispose();
                }

                activeTutorialSteps.Clear();
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

        public void CompleteTutorialStep(TutorialStepType stepType)
        {
            try
            {
                // Remove returns false for a step already completed, so the server request,
                // analytics event and callback fire at most once per step.
                bool wasUncompletedStep = uncompletedSteps.Remove(stepType);
                activeTutorialSteps.Remove(stepType);

                if (wasUncompletedStep)
                {
                    FinishTutorialRequest finishTutorialRequest =
                        new FinishTutorialRequest {tutorialId = (int)stepType};
                    // The returned task is not awaited, so the callback runs without waiting for
                    // the server's answer.
                    RestService.Instance.SendRequestToMainServer<FinishTutorialResponse>(
                                                                                         FinishTutorialRequest.Url,
                                                                                         finishTutorialRequest);

                    AnalyticsTracker.SendEvent("FinishTutorial", "TutorialName", stepType.ToString());
                    
                    
                    OnTutorialCompleted?.Invoke(stepType);
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

        public void RemoveFromActive(TutorialStepType tutorialStepType)
        {
            if (activeTutorialSteps.ContainsKey(tutorialStepType))
            {
                activeTutorialSteps.Remove(tutorialStepType);
            }
        }
    }
}
