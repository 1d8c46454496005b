/*
 * One weekday's habit totals for a chart; relative progress defaults to 1.
 */
using System;

namespace QuoteTest.Components.Stats.Charts
{
    public class HabitDailyStats
    {
        public DayOfWeek DayOfWeek;
        public int CompletedHabits;
        
        public double AvgCompletion;
        
        public double RelativeProgress = 1.0f;
    }
}
