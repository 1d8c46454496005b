/*
 * Wire-format record of one core value's counts of notes added, habits completed and reflections
 * on a single snapshot date.
 */
using static QuoteTest.Scripts.Messages.ApplicationDefinition;

namespace QuoteTest.Scripts.Models
{
    public class CoreValueStatMsg
    {
        public string coreValue;
        public DateMsg dateSnapshot;
        public int notesAdded;
        public int habitCompleted;
        public int reflect;
    }
}
