/*
 * Challenge texts, discipline bounds and per-outcome discipline changes, with lookups from a
 * progress value to a discipline band and from a task type to its description.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class ChallengeSettings
    {
        public List<TaskDescription> taskDescriptions;
        public List<DisciplineDescription> disciplineDescriptions;
        public string challengeCompletedTitle;
        public string challengeFailedTitle;
        public string challengeCompletedMessage;
        public string challengeFailedMessage;
        public string rewardTooltipInfo;
        public string punishmentTooltipInfo;
        public int maxDiscipline;
        public int minDiscipline;
        public int disciplineDiffOnComplete;
        public int disciplineDiffOnFail;
        
        /// <summary>
        /// Returns the first band whose inclusive range holds progress. With bands 0–0.5 and 0.5–1,
        /// a progress of exactly 0.5 matches the first. No match gives null; a null list throws.
        /// </summary>
        public DisciplineDescription GetDisciplineDescription(double progress)
        {
            for (var i = 0; i < disciplineDescriptions.Count; i++)
            {
                var disciplineDescription = disciplineDescriptions[i];
                if (progress >= disciplineDescription.minValue && progress <= disciplineDescription.maxValue)
                {
                    return disciplineDescription;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear scan returning the first description with a matching Type, or null when none
        /// matches.
        /// </summary>
        public TaskDescription GetTaskDescription(int type)
        {
            for (var i = 0; i < taskDescriptions.Count; i++)
            {
                var taskDescription = taskDescriptions[i];
                if (taskDescription.Type == type)
                {
                    return taskDescription;
                }
            }

            return null;
        }
    }

    public class TaskDescription
    {
        public int Type;
        public string Description;
        public string TooltipInfo;
        public string ActionText; 
    }

    public class DisciplineDescription
    {
        public double minValue;
        public double maxValue;
        public string title;
        public string imageId;
    }
}
