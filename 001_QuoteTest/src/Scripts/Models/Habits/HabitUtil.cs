/*
 * Helper functions for habits: day-of-week bitmasks, efficiency ratios for each frequency, a
 * per-day streak history for charts, and counts of distinct check-in days. Day masks use bit 0 for
 * Monday through bit 6 for Sunday; ApplyDayOfWeek sets these bits and IsActiveOnDay reads them.
 * The efficiency and history code walks the calendar from the habit's creation date to today's
 * midnight and asks the habit which days it is eligible for.
 */
using QuoteTest.Components.Discipline;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Scripts.Enums;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Discipline;
using static QuoteTest.Scripts.Models.Discipline.DisciplineDefinition;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuoteTest.Scripts.Models.Habits
{
	public static class HabitUtil
	{
		private static readonly List<string> NotificationImages = new List<string> { "notification_habit_1.png", "notification_habit_2.png" };

		/// <summary>
		/// Sunday's value 0 becomes -1 and wraps to 6, so Monday maps to 0 and Sunday to 6.
		/// </summary>
		public static int GetDayOfWeekIndex(DayOfWeek dayOfWeek)
		{
			var index = ((int)dayOfWeek) - 1;
			if (index < 0)
			{
				index = 6;
			}

			return index;
		}

		/// <summary>
		/// Example: mask 0 with Wednesday gives index 2 and returns 4; bits already set are kept.
		/// </summary>
		public static int ApplyDayOfWeek(int reminderDays, DayOfWeek dayOfWeek)
		{
			var index = GetDayOfWeekIndex(dayOfWeek);
			return reminderDays | (1 << index);
		}

		/// <summary>
		/// Example: mask 5 (bits 0 and 2) with Wednesday tests bit 2 and returns true.
		/// </summary>
		public static bool IsActiveOnDay(int selectedDays, DayOfWeek dayOfWeek)
		{
			var index = GetDayOfWeekIndex(dayOfWeek);
			return (selectedDays & (1 << index)) > 0;
		}

		/// <summary>
		/// A habit that is none of daily, weekly or monthly scores 0.
		/// </summary>
		public static float CalculateEfficiency(this HabitWrapper habitWrapper)
		{
			if (habitWrapper.IsDaily)
			{
				return CalculateDailyHabitEfficiency(habitWrapper);
			}
			else if (habitWrapper.IsWeekly)
			{
				return CalculateWeeklyHabitEfficiency(habitWrapper);
			}
			else if (habitWrapper.IsMonthly)
			{
				return CalculateMonthlyHabitEfficiency(habitWrapper);
			}

			return 0;
		}

		private static float CalculateDailyHabitEfficiency(HabitWrapper habitWrapper)
		{
			// Example: 6 check-ins over 8 eligible days gives 0.75; Math.Max keeps a habit with no
			// eligible days from dividing by zero.
			var workingDays = GetWorkingDays(habitWrapper.Created, TimeUtil.GetTodayMidnight(), habitWrapper);
			return (float)habitWrapper.TotalCheckins / Math.Max(1, workingDays);
		}

		private static float CalculateWeeklyHabitEfficiency(HabitWrapper habitWrapper)
		{
			// The cast truncates the day count before dividing. Created 10 days ago gives 10 / 7 +
			// 1 = 2 weeks, so 3 a week sets a target of 6, and a streak of 3 gives 0.5.
			var weeks = (int)TimeUtil.GetTodayMidnight().Subtract(habitWrapper.Created).TotalDays / 7 + 1;
			var actualCheckins = habitWrapper.CurrentStreak;
			var desiredCheckins = weeks * habitWrapper.FrequencyNumber;
			return actualCheckins / (float)desiredCheckins;
		}

		private static float CalculateMonthlyHabitEfficiency(HabitWrapper habitWrapper)
		{
			var months = GetMonthsBetween(habitWrapper.Created, TimeUtil.GetTodayMidnight());
			// A habit younger than one full month is measured against one month.
			return habitWrapper.CurrentStreak / (float)(habitWrapper.FrequencyNumber * Math.Max(1, months));
		}

		private static int GetWorkingDays(DateTime from, DateTime to, HabitWrapper habitWrapper)
		{
			var days = 0;
			// Counts from the start day at zero time through to, inclusive.
			for (var date = TimeUtil.GetDateZeroTime(from); date <= to; date = date.AddDays(1))
			{
				if (habitWrapper.IsEligibleForDay(date))
				{
					days++;
				}
			}

			return days;
		}

		/// <summary>
		/// Counts whole months between two dates in either order. Example: Jan 31 to Mar 15 starts
		/// at 2, but Jan 31 plus 2 months passes Mar 15, so the result is 1; Jan 10 to Mar 15 stays
		/// 2.
		/// </summary>
		private static int GetMonthsBetween(DateTime from, DateTime to)
		{
			if (from > to)
			{
				return GetMonthsBetween(to, from);
			}

			int months = Math.Abs((to.Year * 12 + (to.Month - 1)) - (from.Year * 12 + (from.Month - 1)));
			if (from.AddMonths(months) > to || to.Day < from.Day)
			{
				return months - 1;
			}

			return months;
		}

		public static HabitDayInfo ToTodayDayInfo(this HabitWrapper habitWrapper)
		{
			HabitDayInfo habitDayInfo = new HabitDayInfo
			{
				Habit = habitWrapper,
				Date = TimeUtil.GetTodayMidnight(),
			};

			return habitDayInfo;
		}

		/// <summary>
		/// Builds chart points from the later of the period start and the creation day, up to but
		/// not including today. Each completed eligible day adds its streak. The first qualifying
		/// miss after a completed day adds one lowered point, and later misses add nothing until
		/// the next completion.
		/// </summary>
		public static DisciplineChartData GetHabitStreakHistory(this HabitWrapper habitWrapper, DisciplinePeriod disciplinePeriod)
		{
			List<DisciplineHistoryWrapper> historyWrappers = new List<DisciplineHistoryWrapper>();
			DateTime startDate = TimeUtil.GetTodayMidnight();
			DateTime offsetStart = DisciplineModel.GetPeriodOffset(startDate, disciplinePeriod);

			if (habitWrapper.Created > offsetStart)
			{
				offsetStart = TimeUtil.GetDateZeroTime(habitWrapper.Created);
			}

			int lastMarkedStreak = 0;
			bool shouldPersistCurrentStreak = false;
			while (offsetStart < startDate)
			{
				if (!habitWrapper.IsEligibleForDay(offsetStart))
				{
					offsetStart = offsetStart.AddDays(1);
					continue;
				}

				HabitScoreForTimeFrame timeFrame = habitWrapper.GetScoreForDay(offsetStart);
				if (timeFrame.IsCompletedForTheDay())
				{
					lastMarkedStreak = timeFrame.Streak;
					historyWrappers.Add(new DisciplineHistoryWrapper(timeFrame.Streak, offsetStart));
					shouldPersistCurrentStreak = true;
				}
				else if (shouldPersistCurrentStreak && ShouldDecreaseStreak(timeFrame, startDate))
				{
					shouldPersistCurrentStreak = false;
					var currentHabitLevel = AppMechanics.Instance.habitSettings.GetLevelBasedOnStreak(lastMarkedStreak);
					var minStreakForLevel = AppMechanics.Instance.habitSettings.GetMinStreakForMyLevel(currentHabitLevel.level);
					// Example: a streak of 7 whose level minimum is 5 drops to 6, or to 5 when
					// ResetStreakToLevelBase is true; it never goes below the minimum or 0.
					lastMarkedStreak = HabitModel.Instance.ResetStreakToLevelBase ? minStreakForLevel : Math.Max(lastMarkedStreak - 1, minStreakForLevel);
					lastMarkedStreak = Math.Max(lastMarkedStreak, 0);
					historyWrappers.Add(new DisciplineHistoryWrapper(lastMarkedStreak, offsetStart));
				}
				offsetStart = offsetStart.AddDays(1);
			}

			var chartData = new DisciplineChartData
			{
				historyWrappers = historyWrappers,
			};
			return chartData;
		}

		/// <summary>
		/// A daily miss always counts. A weekly or monthly miss counts only on the date the Forward
		/// helper maps to itself, and only in a week or month that has ended before today.
		/// </summary>
		private static bool ShouldDecreaseStreak(HabitScoreForTimeFrame habitScoreForTimeFrame, DateTime today)
		{
			if (habitScoreForTimeFrame.FrequencyUnit == FrequencyType.Daily)
			{
				return true;
			}
			else if (habitScoreForTimeFrame.FrequencyUnit == FrequencyType.Weekly)
			{
				return !TimeUtil.DatesAreInTheSameWeek(habitScoreForTimeFrame.Date, today) &&
					   TimeUtil.ForwardToDayOfWeek(habitScoreForTimeFrame.Date, DayOfWeek.Sunday) == habitScoreForTimeFrame.Date &&
					   !habitScoreForTimeFrame.IsCompletedForTheDay();
			}
			else if (habitScoreForTimeFrame.FrequencyUnit == FrequencyType.Monthly)
			{
				return !TimeUtil.DatesAreInSameMonth(habitScoreForTimeFrame.Date, today) &&
					   TimeUtil.ForwardToEndOfMonth(habitScoreForTimeFrame.Date) == habitScoreForTimeFrame.Date &&
					   !habitScoreForTimeFrame.IsCompletedForTheDay();
			}

			return false;
		}

		/// <summary>
		/// Counts the distinct calendar days with check-ins between the two times, inclusive. The
		/// break assumes Checkins are sorted by ascending date; only neighbouring entries on the
		/// same day are merged, so each such day counts once.
		/// </summary>
		public static int GetTotalCheckinsInTimeframe(this HabitWrapper habitWrapper, DateTime startTime, DateTime endTime)
		{
			var totalCheckins = 0;
			DateTime? lastCheckin = null;
			for (var index = 0; index < habitWrapper.Checkins.Count; index++)
			{
				var checkin = habitWrapper.Checkins[index];
				if (checkin.Date < startTime)
				{
					continue;
				}

				if (checkin.Date > endTime)
				{
					break;
				}

				var date = TimeUtil.GetDateZeroTime(checkin.Date);
				if (lastCheckin == null || lastCheckin.Value != date)
				{
					totalCheckins++;
					lastCheckin = date;
				}
			}

			return totalCheckins;
		}

		public static string GetRandomNotification()
		{
			return NotificationImages.GetRandom();
		}
	}
}
