/*
 * Static helpers that read completely visible item positions from a RecyclerView's
 * LinearLayoutManager. Each returns -1, or true for IsLastItemFullyVisible, when the view is null
 * or its layout manager is not linear.
 */
using AndroidX.RecyclerView.Widget;

namespace QuoteTest.Droid.Scripts.UI.ViewUtils
{
    public class RecyclerViewUtils
    {
        public static int GetFirstFullyVisibleItemIndex(RecyclerView recyclerView)
        {
            var layoutManager = GetLayoutManager(recyclerView);
            return layoutManager?.FindFirstCompletelyVisibleItemPosition() ?? -1;
        }
        
        public static int GetLastFullyVisibleItemIndex(RecyclerView recyclerView)
        {
            var layoutManager = GetLayoutManager(recyclerView);
            return layoutManager?.FindLastCompletelyVisibleItemPosition() ?? -1;
        }
        
        public static bool IsLastItemFullyVisible(RecyclerView RecyclerView)
        {
            var layoutManager = GetLayoutManager(RecyclerView);
            // An empty list gives -1 on both sides and counts as fully visible.
            return layoutManager == null || layoutManager.FindLastCompletelyVisibleItemPosition() == layoutManager.ItemCount - 1;
        }
        
        private static LinearLayoutManager GetLayoutManager(RecyclerView recyclerView)
        {
            return recyclerView?.GetLayoutManager() as LinearLayoutManager;
        }
    }
}
