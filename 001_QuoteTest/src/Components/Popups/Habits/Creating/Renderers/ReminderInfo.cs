/*
 * Pairs a habit wrapper with a reminder time wrapper.
 */
using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Components.Popups.Habits.Creating.Renderers
{
    public struct ReminderInfo
    {
        public HabitWrapper Owner;
        public ReminderTimeWrapper ReminderTimeWrapper;
    }
}
