/*
 * View helpers for list items and tab pages. They find a view's index in the nearest enclosing
 * ItemsView or HorizontalListView, test whether its data is the selected item of a parent
 * SelectableItemsView, notify tab pages that they were selected, and return a ViewSwitcher's
 * current child.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Converters;
using Sharpnado.HorizontalListView.RenderedViews;
using Sharpnado.Presentation.Forms.CustomViews;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class ViewExtensions
    {
        public static int FindIndexInCollection(this View view)
        {
            // Returned unchanged when no enclosing list is found.
            int index = 1;
            Element currentParent = view.Parent;
            ItemsView itemsView = null;
            HorizontalListView hListView = null;
            // Walks up the parent chain and stops at the first list of either kind, so the nearest
            // container wins.
            while (currentParent != null){
                if (currentParent is ItemsView){
                    itemsView = currentParent as ItemsView;
                    break;
                }

                if (currentParent is HorizontalListView){
                    hListView = currentParent as HorizontalListView;
                    break;
                }

                currentParent = currentParent.Parent;
            }

            if (itemsView != null) {
                // The index is computed by IndexValueConverter.FindIndex from the BindingContext
                // and the list's ItemsSource, with that method's numbering.
                return IndexValueConverter.FindIndex(view.BindingContext, itemsView.ItemsSource);
            }

            if (hListView != null) {
                return IndexValueConverter.FindIndex(view.BindingContext, hListView.ItemsSource);
            }

            return index;
        }

        public static bool IsSelected(this View view, object data)
        {
            if (data == null) {return false;}
            // Parent is checked before RealParent; the data's own Equals decides the match.
            if (view.Parent is SelectableItemsView selectableParent)
            {
                return data.Equals(selectableParent.SelectedItem);
            }
            if (view.RealParent is SelectableItemsView selectableRealParent)
            {
                return data.Equals(selectableRealParent.SelectedItem);
            }
            return false;
        }

        public static void TriggerOnSelected(this View view)
        {
            if (view == null) { return; }

            var lazyView = view as ILazyView;
            // A view that is an IRTabPage and also a loaded ILazyView whose Content is an
            // IRTabPage has OnSelected called on both. Content of an unloaded lazy view is not
            // notified.
            if (view is IRTabPage tabPage) { tabPage.OnSelected(); }
            if (lazyView != null && lazyView.IsLoaded)
            {
                var content = lazyView.Content as IRTabPage;
                if (content != null) {
                    content.OnSelected();
                }
            }
        }

        public static View GetSelectedView(this ViewSwitcher viewSwitcher)
        {
            // A negative SelectedIndex means nothing is selected and yields null; an index past
            // the end of Children throws.
            if (viewSwitcher.SelectedIndex >= 0)
            {
                return viewSwitcher.Children[viewSwitcher.SelectedIndex];
            }
            
            return null;
        }
    }
}
