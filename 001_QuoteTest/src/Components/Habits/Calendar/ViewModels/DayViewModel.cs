/*
 * One calendar cell: its date, whether it falls in the displayed month, and the habit data shown
 * for that day.
 */
using System;
using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Components.Habits.Calendar.ViewModels
{
   public struct DayViewModel
   {
      public DateTime DateTime;
      public bool IsInThisMonth;
      public HabitWrapper HabitWrapper;

      public DayViewModel(DateTime dateTime, bool isInThisMonth, HabitWrapper habitWrapper)
      {
         DateTime = dateTime;
         IsInThisMonth = isInThisMonth;
         HabitWrapper = habitWrapper;
      }
   }
}
