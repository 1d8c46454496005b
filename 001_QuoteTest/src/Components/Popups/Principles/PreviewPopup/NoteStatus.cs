/*
 * Lists six display modes for notes in the principle preview popup.
 */
namespace QuoteTest.Components.Popups.Principles.PreviewPopup
{
    public enum NoteStatus
    {
        Default,
        HideAddNote,
        ForceAddNote,
        Highlight,
        FocusOnQuote,
        ViewNotes
    }
}
