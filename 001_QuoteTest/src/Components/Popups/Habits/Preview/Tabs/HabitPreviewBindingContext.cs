/*
 * Bundles a habit wrapper, a note status and a current note into one plain mutable holder with no
 * logic of its own.
 */
using QuoteTest.Components.Popups.Principles.PreviewPopup;
using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Components.Popups.Habits.Preview.Tabs
{
    public class HabitPreviewBindingContext
    {
        public HabitWrapper HabitWrapper;
        public NoteStatus NoteStatus;
        public HabitNoteWrapper CurrentNote;
    }
}
