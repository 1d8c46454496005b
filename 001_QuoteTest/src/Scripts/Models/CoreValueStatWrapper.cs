/*
 * Wraps one CoreValueStatMsg in read-only properties and sets its date to midnight, so stats for
 * the same day compare equal whatever time was sent. Only the habit count can change after
 * construction, through IncrementHabitCompleted.
 */
using System;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models
{
    public class CoreValueStatWrapper
    {
        public string CoreValue { get; private set; }
        public DateTime Date { get; private set; }
        
        public int HabitCompleted { get; private set; }
        public int NoteAdded { get; private set; }
        public int Reflected { get; private set; }

        /// <summary>
        /// The score counts completed habits only; notes and reflections do not add to it.
        /// </summary>
        public int TotalScore => HabitCompleted;
        
        public CoreValueStatWrapper(CoreValueStatMsg statMsg)
        {
            CoreValue = statMsg.coreValue;
            Date = TimeUtil.GetDateZeroTime(statMsg.dateSnapshot.ToDateTime());

            HabitCompleted = statMsg.habitCompleted;
            NoteAdded = statMsg.notesAdded;
            Reflected = statMsg.reflect;
        }

        public void IncrementHabitCompleted()
        {
            HabitCompleted++;
        }
    }
}
