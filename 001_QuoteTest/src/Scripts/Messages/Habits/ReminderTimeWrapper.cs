/*
 * Holds a reminder's hour and minute in a serializable form that converts to and from TimeSpan and
 * ReminderTimeMsg, and orders reminders with nulls placed last. Also defines integer codes for
 * day, week and month frequency units.
 */
using System;

namespace QuoteTest.Scripts.Messages.Habits
{
    [Serializable]
    public class ReminderTimeWrapper
    {
        public int Hours;
        public int Minutes;

        public ReminderTimeWrapper()
        {
        }
        
        public ReminderTimeWrapper(ReminderTimeMsg reminderTime)
        {
            Hours = reminderTime.hour;
            Minutes = reminderTime.minutes;
        }

        public ReminderTimeWrapper(TimeSpan timeSpan)
        {
            // Keeps only the hour and minute components: 1.02:30:45 becomes Hours 2 and Minutes
            // 30, so days and seconds are lost.
            Hours = timeSpan.Hours;
            Minutes = timeSpan.Minutes;
        }

        public TimeSpan ToTimeSpan()
        {
            return new TimeSpan(Hours, Minutes, 0);
        }

        /// <summary>
        /// A shallow copy is enough here because both fields are ints.
        /// </summary>
        public ReminderTimeWrapper Copy()
        {
            return (ReminderTimeWrapper) MemberwiseClone();
        }

        /// <summary>
        /// Non-null reminders sort before null ones; two non-null reminders are ordered by hour and
        /// then by minute, so 7:05 comes before 7:30.
        /// </summary>
        public static int Compare(ReminderTimeWrapper r1, ReminderTimeWrapper r2)
        {
            if (r1 == null && r2 == null)
            {
                return 0;
            }

            if (r1 != null && r2 == null)
            {
                return -1;
            }
            if (r1 == null)
            {
                return 1;
            }
            return new TimeSpan(r1.Hours, r1.Minutes, 0).CompareTo(new TimeSpan(r2.Hours, r2.Minutes, 0));
        }
    }
    
    /// <summary>
    /// Integer codes for frequency units, matching the day, week and month values carried in
    /// messages.
    /// </summary>
    public class FrequencyUnitTypes
    {
        public const int Day = 1;
        public const int Week = 2;
        public const int Month = 3;
    }
}
