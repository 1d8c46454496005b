/*
 * First-run tutorial data: welcome labels, a core value pool, wake-up times, starter habits and
 * principles, option groups and principle packs. CanCreateCustomHabitInFtue splits users into two
 * groups by tracking id parity, unless the test is off and set to favor the first option.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Principles;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class TutorialSettings
    {
        public string RegistrationWelcomeStartLabel;
        public string RegistrationWelcomeMiddleLabel;
        public string RegistrationWelcomeEndLabel;
        public int NumOfNeededCoreValues;
        public List<string> CoreValuesPool;
        public bool chooseFirst;
        public List<ReminderTimeWrapper> WakeUpTimes;
        public List<JourneyChoiceData> FtueHabits;
        public FtueABTest FtueABTest;
        public string CompleteHabitPrincipleTooltip;
        public string CompleteHabitHabitTooltip;
        public PrincipleMsg moodPrinciple;
        public HabitWrapper moodHabit;
        public PrincipleMsg progressPrinciple;
        public HabitWrapper progressHabit;
        public PrincipleMsg secondPrinciple;
        public HabitWrapper reflectHabit;
        public List<OptionGroupData> OptionGroups;
        public List<PrinciplePackMsg> PrinciplePackMsgs;
        
        /// <summary>
        /// Returns false when the test is disabled and FavorFirstOption is set. Otherwise odd ids
        /// get true, so 42 gives false and -7 gives true. Math.Abs throws OverflowException for
        /// long.MinValue, and a null FtueABTest throws as well.
        /// </summary>
        public bool CanCreateCustomHabitInFtue(long trackingUserId)
        {
            if (!FtueABTest.EnabledABTest && FtueABTest.FavorFirstOption)
            {
                return false;
            }
            return Math.Abs(trackingUserId) % 2 == 1;
        }
    }

    public class FtueABTest
    {
        public bool EnabledABTest;
        public bool FavorFirstOption;
    }
    
    public class MasterCoreValuePrinciples
    {
        public string MasterCoreValue;
        public List<PrincipleMsg> Principles;
    }

    public class JourneyChoiceData
    {
        public string Title;
        public string ImageId;
        public string HabitDescription;
        public HabitWrapper Habit;
        public PrincipleMsg Principle;
    }

    public class OptionGroupData
    {
        public string Title;
        public List<OneOptionData> Options;
    }

    public class OneOptionData
    {
        public string Text;
        public string ImageId;
    }

    /// <summary>
    /// Pairs one principle message with its list of habits.
    /// </summary>
    public class PrinciplePackMsg
    {
        public PrincipleMsg principleMsg;
        public List<HabitWrapper> habits;
    }
}
