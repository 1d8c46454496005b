/*
 * Lists the six kinds of interaction a settings row renderer offers.
 */
namespace QuoteTest.Components.Popups.Settings.Renderers
{
    public enum ActionType
    {
        Click,
        Toggle,
        Preview,
        TimePick,
        Stepper,
        Picker,
    }
}
