using System;
using System.Collections.Generic;

namespace QuoteTest.Scripts.Utilities
{
    /// <summary>
    /// Server timestamps are Unix milliseconds; dates handed to the UI are local. Weeks start on
    /// Monday and end on Sunday.
    /// </summary>
    public static class TimeUtil
    {
        public static long UtcNow()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static DateTime UnixTimeStampToDateTime(this long timestamp)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).LocalDateTime;
        }

        /// <summary>
        /// An Unspecified date is taken as local time.
        /// </summary>
        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
        }

        public static DateTime GetTodayMidnight()
        {
            return DateTime.Today;
        }

        public static DateTime GetDateZeroTime(this DateTime dateTime)
        {
            return dateTime.Date;
        }

        /// <summary>
        /// Next date on the given weekday, the date itself when it already is one; the time of
        /// day is kept.
        /// </summary>
        public static DateTime ForwardToDayOfWeek(this DateTime dateTime, DayOfWeek dayOfWeek)
        {
            return dateTime.AddDays(((int)dayOfWeek - (int)dateTime.DayOfWeek + 7) % 7);
        }

        /// <summary>
        /// Monday of the following week.
        /// </summary>
        public static DateTime ForwardToNextWeek(this DateTime dateTime)
        {
            return ForwardToDayOfWeek(dateTime.AddDays(1), DayOfWeek.Monday);
        }

        public static DateTime ForwardToEndOfMonth(this DateTime dateTime)
        {
            return dateTime.AddDays(DateTime.DaysInMonth(dateTime.Year, dateTime.Month) - dateTime.Day);
        }

        /// <summary>
        /// First day of the following month.
        /// </summary>
        public static DateTime ForwardToNextMonth(this DateTime dateTime)
        {
            return dateTime.AddDays(1 - dateTime.Day).AddMonths(1);
        }

        /// <summary>
        /// Next date on the given day of month, the date itself when it already is; a day past
        /// the month's end gives its last day.
        /// </summary>
        public static DateTime ForwardToDayOfMonth(this DateTime dateTime, int dayOfMonth)
        {
            DateTime monthStart = dateTime.AddDays(1 - dateTime.Day);
            if (dayOfMonth < dateTime.Day)
            {
                monthStart = monthStart.AddMonths(1);
            }

            return monthStart.AddDays(Math.Min(dayOfMonth, DateTime.DaysInMonth(monthStart.Year, monthStart.Month)) - 1);
        }

        /// <summary>
        /// Next 1 January, the date itself when it already is one.
        /// </summary>
        public static DateTime ForwardToStartOfYear(DateTime dateTime)
        {
            return dateTime.DayOfYear == 1 ? dateTime : dateTime.AddDays(1 - dateTime.DayOfYear).AddYears(1);
        }

        public static bool DatesAreInTheSameWeek(this DateTime first, DateTime second)
        {
            return GetWeekStart(first) == GetWeekStart(second);
        }

        public static bool DatesAreInSameMonth(this DateTime first, DateTime second)
        {
            return first.Year == second.Year && first.Month == second.Month;
        }

        public static DateTime GetWeekStart(DateTime dateTime)
        {
            return dateTime.Date.AddDays(-(((int)dateTime.DayOfWeek + 6) % 7));
        }

        /// <summary>
        /// How many of the days from start to end, both included, fall on the given weekday.
        /// </summary>
        public static int CountDayOfWeekInPeriod(DayOfWeek dayOfWeek, DateTime start, DateTime end)
        {
            int count = 0;
            for (DateTime day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                if (day.DayOfWeek == dayOfWeek)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Local midnights of every day from the start timestamp's day to the end timestamp's day.
        /// </summary>
        public static List<DateTime> GetDateTimeRange(long startTimestamp, long endTimestamp)
        {
            var days = new List<DateTime>();
            DateTime end = GetDateZeroTime(UnixTimeStampToDateTime(endTimestamp));
            for (DateTime day = GetDateZeroTime(UnixTimeStampToDateTime(startTimestamp)); day <= end; day = day.AddDays(1))
            {
                days.Add(day);
            }

            return days;
        }

        public static TimeSpan GetRemainingTime(long timestamp)
        {
            return TimeSpan.FromMilliseconds(timestamp - UtcNow());
        }

        /// <summary>
        /// "2d 5h" while a day or more is left, else "hh:mm:ss"; a passed time gives "00:00:00".
        /// </summary>
        public static string GetRemainingTimeFormatedString(long timestamp)
        {
            TimeSpan remaining = GetRemainingTime(timestamp);
            if (remaining < TimeSpan.Zero)
            {
                remaining = TimeSpan.Zero;
            }

            if (remaining.Days > 0)
            {
                return $"{remaining.Days}d {remaining.Hours}h";
            }

            return remaining.ToString(@"hh\:mm\:ss");
        }

        /// <summary>
        /// Time since the timestamp in its largest unit, e.g. "45s", "5m", "3h", "2d", "4w", "1y".
        /// </summary>
        public static string GetPassedTimeForFeedFormat(long timestamp)
        {
            TimeSpan passed = TimeSpan.FromMilliseconds(Math.Max(0, UtcNow() - timestamp));
            if (passed.TotalMinutes < 1)
            {
                return $"{(int)passed.TotalSeconds}s";
            }

            if (passed.TotalHours < 1)
            {
                return $"{(int)passed.TotalMinutes}m";
            }

            if (passed.TotalDays < 1)
            {
                return $"{(int)passed.TotalHours}h";
            }

            if (passed.TotalDays < 7)
            {
                return $"{(int)passed.TotalDays}d";
            }

            if (passed.TotalDays < 365)
            {
                return $"{(int)passed.TotalDays / 7}w";
            }

            return $"{(int)passed.TotalDays / 365}y";
        }

        /// <summary>
        /// Minutes between two reminders so that the given number fits from start to end.
        /// </summary>
        public static int CalculateScheduleStepInMinutes(int numOfNotifications, TimeSpan startAt, TimeSpan endAt)
        {
            var minutes = (endAt - startAt).TotalMinutes;
            if (minutes <= 0)
                minutes += 1440;
            return (int)(minutes / numOfNotifications);
        }
    }
}
