/*
 * Declares platform-side helpers for a Xamarin.Forms CollectionView: finding the view at an item
 * index, scrolling to an item, and checking which items are fully visible.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public interface CollectionViewDependecy
    {
        View GetViewOnIndex(CollectionView collectionView, int index);

        /// <summary>
        /// By default groupIndex is -1, and the scroll is animated and only goes far enough to make
        /// the item visible.
        /// </summary>
        void ScrollTo(CollectionView collectionView, int index, int groupIndex = -1, 
                      ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true);

        int GetFirstFullyVisibleItemIndex(CollectionView horizontalListView);

        int GetLastFullyVisibleItemIndex(CollectionView horizontalListView);

        bool IsLastItemFullyVisible(CollectionView horizontalListView);
    }
}
