/*
 * Enumerates separator positions; combined names are own values, BeginAndEnd being 4.
 */
namespace QuoteTest.Components.Popups.SettingsPopup
{

    public enum SeparatorType
    {
        Begin,
        Middle,
        End,
        MidleAndEnd,
        BeginAndEnd
    }
}
