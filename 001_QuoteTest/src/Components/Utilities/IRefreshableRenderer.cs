/*
 * A renderer that implements this can be asked to refresh itself on demand.
 */
namespace QuoteTest.Components.Utilities
{
    public interface IRefreshableRenderer
    {
        void Refresh();
    }
}
