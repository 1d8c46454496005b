/*
 * Keeps one core value's check-in counts per date, together with a running TotalScore. AddStat
 * stores or replaces the entry for a date and adds its check-ins to the total, while
 * IncreaseCheckin raises an existing day and the total by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Components.Stats.CoreValues
{
    public class CoreValueData
    {
        public string Name;
        public double TotalScore { get; private set; }
        
        private Dictionary<DateTime, DateStats> checkinsByDate = new Dictionary<DateTime, DateStats>();

        private DateStats GetStat(DateTime dateTime)
        {
            // The indexer throws KeyNotFoundException for a date that was never added, so
            // IncreaseCheckin needs AddStat to have run for that exact DateTime first.
            return checkinsByDate[dateTime];
        }

        public void UpdateTotalScore(double newValue)
        {
            TotalScore = newValue;
        }
        
        public void IncreaseCheckin(DateTime dateTime)
        {
            GetStat(dateTime).Checkins++;
            TotalScore++;
        }

        public void AddStat(DateTime dateTime, DateStats dateStats)
        {
            // When a date is replaced, the total is not reduced by the old entry's count, so
            // replacing a zero-count entry simply adds the new count.
            checkinsByDate.AddOrOverwrite(dateTime, dateStats);
            TotalScore += dateStats.Checkins;
        }
        
        public List<DateStats> GetStatsSorted()
        {
            var list = checkinsByDate.Values.ToList();
            list.Sort(DateStats.CompareByDate);
            return list;
        }

        public static int CompareByTotalScoreDesc(CoreValueData c1, CoreValueData c2)
        {
            // Swapping the arguments gives descending order, so the highest score comes first.
            return c2.TotalScore.CompareTo(c1.TotalScore);
        }
    }

    public class DateStats
    {
        public DateTime DateTime;
        public int Checkins;

        public static int CompareByDate(DateStats d1, DateStats d2)
        {
            return d1.DateTime.CompareTo(d2.DateTime);
        }
    }
}
