/*
 * Journal entry that holds a separator's time, kind and list position, and reports Time as its
 * creation time.
 */
using System;

namespace QuoteTest.Scripts.Models.Journal
{
    public class JournalDateSeparatorEntry : IJournalEntry
    {
        public DateTime Time;
        public JournalSeparation JournalSeparation;
        public int Index;

        public DateTime GetTimeCreated() => Time;
    }
}
