/*
 * Holds a principle wrapper, its current reflection and a note status as plain public fields for
 * binding.
 */
using QuoteTest.Scripts.Models.Principles;

namespace QuoteTest.Components.Popups.Principles.PreviewPopup
{
    public class PreviewBindingContext
    {
        public PrincipleWrapper PrincipleWrapper;
        public PrincipleReflectionWrapper CurrentReflection;
        public NoteStatus NoteStatus;
    }
}
