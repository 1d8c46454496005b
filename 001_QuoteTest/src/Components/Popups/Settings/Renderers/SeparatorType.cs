/*
 * Says where separators go around a settings row, or that there are none.
 */
namespace QuoteTest.Components.Popups.Settings.Renderers
{
    public enum SeparatorType
    {
        Begin,
        Middle,
        End,
        MidleAndEnd,
        BeginAndEnd,
        None,
    }
}
