/*
 * Every journal entry reports the time it was created.
 */
using System;

namespace QuoteTest.Scripts.Models.Journal
{
    public interface IJournalEntry
    {
        DateTime GetTimeCreated();
    }
}
