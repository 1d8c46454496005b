/*
 * Habit configuration: examples, icons, reminder schedules, triggers and an ordered level table.
 * Each level's diff is the streak length spent in that level. The level methods convert between
 * streaks and levels using running sums over levels in list order, so their results depend on
 * levels being non-null and in ascending level order.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class HabitSettings
    {
        public List<HabitCategoryExample> examples;
        public List<string> habitIcons;
        public int MaxHabitsForFreeUser;
        public int MaxNumberNotificationsPerHabit;
        public List<WeeklyReminderData> WeeklyDaysReminders;
        public List<MonthReminderData> MonthlyReminders;
        public HabitProgressReminderData HabitProgressEveningReminder;
        public List<HabitLevel> levels;
        public List<string> triggers;

        /// <summary>
        /// Counts entries, so it equals the highest level only when levels are numbered 1 to N
        /// without gaps.
        /// </summary>
        public int GetMaxLevel()
        {
            return levels.Count;
        }
        
        /// <summary>
        /// Sums the diffs of the entries before the first one at or above the requested level. With
        /// diffs 3, 4, 7 for levels 1, 2, 3, level 3 needs a streak of 3 + 4 = 7 and level 1 needs
        /// 0.
        /// </summary>
        public int GetMinStreakForMyLevel(int level)
        {
            var streakCap = 0;
            for (int i = 0; i < levels.Count; i++)
            {
                var habitLevel = levels[i];
                if (habitLevel.level >= level)
                {
                    break;
                }
                streakCap += habitLevel.diff;
            }

            return streakCap;
        }

        /// <summary>
        /// Returns the first level whose running diff total exceeds the streak. With diffs 3, 4, 7:
        /// streaks 0–2 give level 1, 3–6 give level 2, 7–13 give level 3, and 14 or more fall back
        /// to the last entry. An empty list throws at that fallback.
        /// </summary>
        public HabitLevel GetLevelBasedOnStreak(int streak)
        {
            var streakCap = 0;
            for (int i = 0; i < levels.Count; i++)
            {
                var habitLevel = levels[i];
                streakCap += habitLevel.diff;
                if (streak < streakCap)
                {
                    return habitLevel;
                }
            }

            return levels[levels.Count - 1];
        }

        public HabitLevel GetLevelInfo(int level)
        {
            for (int i = 0; i < levels.Count; i++)
            {
                var habitLevel = levels[i];
                if (habitLevel.level == level)
                {
                    return habitLevel;
                }
            }

            return null;
        }

        /// <summary>
        /// Emits one entry per run of consecutive levels that share a name, holding the run's first
        /// level. Names A, A, B, A give A at the first level, B at the third and A again at the
        /// fourth, since only adjacent repeats merge.
        /// </summary>
        public List<HabitName> GetAllHabitNames()
        {
            var habitNames = new List<HabitName>();
            var lastName = string.Empty;
            for (int i = 0; i < levels.Count; i++)
            {
                var level = levels[i];
                if (!lastName.Equals(level.name))
                {
                    habitNames.Add(new HabitName(){StartLevel = level.level, Name = level.name});
                    lastName = level.name;
                }
            }

            return habitNames;
        }
        
        public class HabitCategoryExample
        {
            public string Name;
            public string Description;
            public string Image;
            public List<HabitWrapper> Habits;
            public bool Fundamental;
        }
        
        public class WeeklyReminderData
        {
            public DayOfWeek DayOfWeek;
            public int Hours;
            public int Minutes;
            public string ReminderTitle;
            public string ReminderDescription;
        }
        
        public class MonthReminderData
        {
            public int DayOfMonth;
            public int Hours;
            public int Minutes;
            public string ReminderTitle;
            public string ReminderDescription;
        }
        
        public class HabitLevel
        {
            public int level;
            public int diff;
            public string name;
        }

        public class HabitProgressReminderData
        {
            public string Title;
            public int ReminderHour;
            public int ReminderMinute;
            /// <summary>
            /// Defaults to 7 when the JSON omits it.
            /// </summary>
            public int NumberOfDaysForward = 7;
        }

        public struct HabitName
        {
            public int StartLevel; 
            public string Name;
        }
    }
}
