/*
 * Extension methods on CollectionView. Some forward to a platform CollectionViewDependecy that is
 * resolved through DependencyService and cached in a static field; others work on the view's
 * LogicalChildren or its ItemsSource. The lookup methods return null when there is no ItemsSource.
 * Refresh forces items to rebind. For an ObservableCollection<T> it reassigns every item to
 * itself; for any other source it clears ItemsSource and sets it again. RefreshRenderers asks each
 * child implementing IRefreshableRenderer to refresh itself.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class CollectionViewExtensions
    {
        private static CollectionViewDependecy collectionViewDependecy;
        /// <summary>
        /// Resolved on first access; a null lookup is not cached, so it is retried on the next
        /// access. The Get? callers tolerate a missing implementation, but ScrollToImplementation
        /// and the visibility queries dereference it directly and throw.
        /// </summary>
        private static CollectionViewDependecy Get
        {
            get
            {
                if (collectionViewDependecy == null)
                {
                    collectionViewDependecy = DependencyService.Get<CollectionViewDependecy>();
                }

                return collectionViewDependecy;
            }
        }

        public static View GetElementOnIndex(this CollectionView collectionView, int index)
        {
            if (collectionView.ItemsSource == null)
            {
                return null; 
            }

            // The index is passed to the platform code without a range check.
            return Get?.GetViewOnIndex(collectionView, index);
        }

        public static View GetElement(this CollectionView collectionView, object item)
        {
            if (collectionView.ItemsSource == null)
            {
                return null;
            }

            if (item == null){ return null; }

            // Only items that currently have an element in LogicalChildren can be found. The
            // search runs from the last child backwards and returns the first match it meets.
            var currentPageChildren = collectionView.LogicalChildren;
            for (int i = currentPageChildren.Count - 1; i >= 0; i--)
            {
                var element = currentPageChildren[i];

                // The item's own Equals decides the match against each child's BindingContext.
                if (item.Equals(element.BindingContext))
                {
                    return element as View;
                }
            }
            return null;
        }

        public static void ScrollToImplementation(this CollectionView collectionView, int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            Get.ScrollTo(collectionView, index, groupIndex, position, animate);
        }

        public static void Refresh<T>(this CollectionView collectionView)
        {
            if (collectionView == null || collectionView.ItemsSource == null)
            {
                return;
            }

            // If T does not match the source's element type, the check fails and the whole source
            // is rebound in the else branch.
            if (collectionView.ItemsSource is ObservableCollection<T>)
            {
                ObservableCollection<T> collection = collectionView.ItemsSource as ObservableCollection<T>;
                for (var i = 0; i < collection.Count; i++)
                {
                    // Reassigning the same object raises a replace notification for each index,
                    // which makes the view rebind that item.
                    collection[i] = collection[i];
                }
            }
            else
            {
                var itemsSource = collectionView.ItemsSource;
                // Assigning the same reference directly would not count as a property change, so
                // the source is cleared first.
                collectionView.ItemsSource = null;
                collectionView.ItemsSource = itemsSource;
            }
        }

        public static void RefreshRenderers(this CollectionView collectionView)
        {
            IReadOnlyList<Element> children = collectionView.LogicalChildren;
            if (children == null)
            {
                return;
            }

            for (var i = 0; i < children.Count; i++)
            {
                // Children that do not implement IRefreshableRenderer are skipped.
                IRefreshableRenderer refreshableRenderer = (children[i] as IRefreshableRenderer);
                refreshableRenderer?.Refresh();
            }
        }

        /// <summary>
        /// Despite the parameter name, this works on a CollectionView, and the result comes from
        /// the platform implementation.
        /// </summary>
        public static int GetFirstFullyVisibleItemIndex(this CollectionView horizontalListView)
        {
            return Get.GetFirstFullyVisibleItemIndex(horizontalListView);
        }

        public static int GetLastFullyVisibleItemIndex(this CollectionView horizontalListView)
        {
            return Get.GetLastFullyVisibleItemIndex(horizontalListView);
        }

        public static bool IsLastItemFullyVisible(this CollectionView horizontalListView) { 
            return Get.IsLastItemFullyVisible(horizontalListView);
        }
    }
}
