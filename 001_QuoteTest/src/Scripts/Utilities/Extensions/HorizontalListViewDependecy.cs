/*
 * Declares operations on a Sharpnado HorizontalListView, each taking the list view as its first
 * argument: drag delay, fully visible item indexes, scroll bar visibility, and attaching or
 * detaching a scroll callback.
 */
using Sharpnado.HorizontalListView.RenderedViews;
using System;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public interface HorizontalListViewDependecy
    {
        void SetDragDelay(HorizontalListView horizontalListView, int delay);
        int GetFirstFullyVisibleItemIndex(HorizontalListView horizontalListView);
        int GetLastFullyVisibleItemIndex(HorizontalListView horizontalListView);
        bool IsLastItemFullyVisible(HorizontalListView horizontalListView);
        void SetHorizontalScrollBarVisibility(HorizontalListView horizontalListView, ScrollBarVisibility scrollBarVisibility);
        void SetVerticalScrollBarVisibility(HorizontalListView horizontalListView, ScrollBarVisibility scrollBarVisibility);
        /// <summary>
        /// RemoveOnScrolled takes the same EventHandler type, so one delegate can be passed to
        /// both.
        /// </summary>
        void SetOnScrolled(HorizontalListView horizontalListView, EventHandler callback);
        void RemoveOnScrolled(HorizontalListView horizontalListView, EventHandler callback);
    }
}
