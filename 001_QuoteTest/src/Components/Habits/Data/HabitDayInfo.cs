/*
 * Pairs a habit with a date, and defines a predicate that chooses habits for each date.
 */
using System;

using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Components.Habits.Data
{
    public struct HabitDayInfo
    {
        public DateTime Date;
        public HabitWrapper Habit;
    }

    public delegate bool ShouldIncludeHabit(HabitWrapper habitWrapper, DateTime dateTime);
}
