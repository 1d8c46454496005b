/*
 * Returns a copy with the same date and Kind but a new time of day. Precision below a millisecond
 * is dropped, and out-of-range parts such as hours=24 make the DateTime constructor throw
 * ArgumentOutOfRangeException.
 */
using System;
namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime ChangeTime(this DateTime dateTime, int hours, int minutes, int seconds = 0, int milliseconds = 0)
        {
            return new DateTime(
                dateTime.Year,
                dateTime.Month,
                dateTime.Day,
                hours,
                minutes,
                seconds,
                milliseconds,
                dateTime.Kind);
        }
    }
}
