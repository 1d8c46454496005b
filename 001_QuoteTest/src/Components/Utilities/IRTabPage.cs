/*
 * Lets a tab page react when it becomes the selected tab.
 */
namespace QuoteTest.Components.Utilities
{
    public interface IRTabPage
    {
        void OnSelected();
    }
}
