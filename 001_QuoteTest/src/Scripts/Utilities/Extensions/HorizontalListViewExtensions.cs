/*
 * Extension methods on Sharpnado's HorizontalListView that forward every call to a platform
 * HorizontalListViewDependecy. The implementation is looked up through DependencyService on first
 * use and cached in a static field. The setter-style methods use Get?, so they do nothing when no
 * implementation is registered. The three visibility queries dereference it directly and throw in
 * that case.
 */
using Sharpnado.HorizontalListView.RenderedViews;
using Xamarin.Forms;
using System;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class HorizontalListViewExtensions
    {
        private static HorizontalListViewDependecy horizontalListViewDependecy;
        /// <summary>
        /// A null lookup is not stored, so the resolution is attempted again on each access until
        /// one succeeds.
        /// </summary>
        private static HorizontalListViewDependecy Get
        {
            get
            {
                if (horizontalListViewDependecy == null)
                {
                    horizontalListViewDependecy = DependencyService.Get<HorizontalListViewDependecy>();
                }

                return horizontalListViewDependecy;
            }
        }

        /// <summary>
        /// The delay is passed on unchanged in milliseconds.
        /// </summary>
        public static void SetDragDelay(this HorizontalListView horizontalListView, int delayMillis)
        {
            Get?.SetDragDelay(horizontalListView, delayMillis);
        }

        /// <summary>
        /// Unlike the setters, the queries have no null guard because they must return a value.
        /// </summary>
        public static int GetFirstFullyVisibleItemIndex(this HorizontalListView horizontalListView)
        {
            return Get.GetFirstFullyVisibleItemIndex(horizontalListView);
        }

        public static int GetLastFullyVisibleItemIndex(this HorizontalListView horizontalListView)
        {
            return Get.GetLastFullyVisibleItemIndex(horizontalListView);
        }

        public static bool IsLastItemFullyVisible(this HorizontalListView horizontalListView){
            return Get.IsLastItemFullyVisible(horizontalListView);
        }

        public static void SetHorizontalScrollBarVisibility(this HorizontalListView horizontalListView, ScrollBarVisibility scrollBarVisibility)
        {
            Get?.SetHorizontalScrollBarVisibility(horizontalListView, scrollBarVisibility);
        }

        public static void SetVerticalScrollBarVisibility(this HorizontalListView horizontalListView, ScrollBarVisibility scrollBarVisibility)
        {
            Get?.SetVerticalScrollBarVisibility(horizontalListView, scrollBarVisibility);
        }

        /// <summary>
        /// Adding and removing the scroll callback both go through the platform implementation,
        /// which receives the EventHandler reference as given.
        /// </summary>
        public static void SetOnScrolled(this HorizontalListView horizontalListView, EventHandler callback)
        {
            Get?.SetOnScrolled(horizontalListView, callback);
        }

        public static void RemoveOnScrolled(this HorizontalListView horizontalListView, EventHandler callback)
        {
            Get?.RemoveOnScrolled(horizontalListView, callback);
        }
    }
}
