/*
 * Groups a date, a principle and a habit filter for one day; the default filter simply asks the
 * habit whether it is eligible on that date.
 */
using System;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Principles;

namespace QuoteTest.Components.Habits.Data
{
	public struct PrinciplesForDayInfo
	{
		public DateTime Date;
		public PrincipleWrapper Principle;
		public ShouldIncludeHabit ShouldIncludeHabit;

		public static bool DefaultShouldIncludeHabit(HabitWrapper habitWrapper, DateTime dateTime)
		{
			return habitWrapper.IsEligibleForDay(dateTime);
		}
	}
}
