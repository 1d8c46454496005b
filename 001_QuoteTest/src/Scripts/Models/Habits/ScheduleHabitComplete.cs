/*
 * Pairs a habit id with the date of a deferred check-in.
 */
using System;

namespace QuoteTest.Scripts.Models.Habits
{
	public class ScheduleHabitComplete
	{
		public long habitId;
		public DateTime DateTime;
	}
}
