/*
 * Names the six stages of a touch that the touch effect reports.
 */
namespace QuoteTest.Components.Utilities.CustomEffects
{
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
