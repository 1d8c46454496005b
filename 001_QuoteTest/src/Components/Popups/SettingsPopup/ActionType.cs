/*
 * Enumerates five action kinds, numbered from zero in declaration order.
 */
namespace QuoteTest.Components.Popups.SettingsPopup
{
    public enum ActionType
    {
        Click,
        Toggle,
        Preview,
        TimePick,
        Stepper,
    }
}
