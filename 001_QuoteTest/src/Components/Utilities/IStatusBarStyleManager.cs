/*
 * Switches the status bar between a colour given as a hex string and white.
 */
namespace QuoteTest.Components.Utilities
{
    public interface IStatusBarStyleManager
    {
        void SetColoredStatusBar(string hexColor);
        void SetWhiteStatusBar();
    }
}
