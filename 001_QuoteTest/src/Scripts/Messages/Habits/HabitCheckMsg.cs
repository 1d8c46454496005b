/*
 * Records a habit check as its date together with a streak value captured with it.
 */
using QuoteTest.Scripts.Utilities;

using static QuoteTest.Scripts.Messages.ApplicationDefinition;

namespace QuoteTest.Scripts.Messages.Habits
{
    public struct HabitCheckMsg
    {
        public DateMsg date;

        public int streakSnapshot;
    }
}
