/*
 * Android implementations of the shared view helpers. They convert Forms element positions to
 * density-independent screen coordinates and query the visible items and scrolling of
 * CollectionView and Sharpnado HorizontalListView. Each helper first resolves the native view
 * through the Forms renderer. When no renderer, RecyclerView or LinearLayoutManager is found, it
 * falls back to a fixed value: -1, null, a default coordinate, or "fully visible". This lets
 * callers use the helpers before a view has been rendered.
 */
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Sharpnado.HorizontalListView.Droid.Renderers.HorizontalList;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using PlatformForms = Xamarin.Forms.Platform.Android;

namespace QuoteTest.Droid.Scripts.UI
{
    public class AndroidViewUtility : IViewUtility
    {
        //-------------------------------------------
        public Coordinates GetScreenCoordinates(VisualElement view)
        {
            // The renderer is null until the element has been laid out on Android.
            var renderer = view.GetRenderer();

            if (renderer != null && renderer.View != null)
            {
                var androidView = renderer.View;
                return GetScreenCoordinates(androidView);
            }

            // Fallback for an unrendered element: x = ViewUtility.MadeForWidth and y = 0.
            return new Coordinates(ViewUtility.MadeForWidth, 0);
        }

        //-------------------------------------------
        public Coordinates GetScreenCoordinates(Android.Views.View nativeView)
        {
            // GetLocationOnScreen fills the array with x and y in physical pixels.
            int[] location = new int[2];
            nativeView.GetLocationOnScreen(location);

            var scale = nativeView.Context.Resources.DisplayMetrics.Density;
            // Dividing by density gives device-independent units. For example, 540 px at density 3
            // gives 180.
            var x = location[0] / scale;
            // The status bar height is subtracted so y is measured below the status bar.
            var y = location[1] / scale - AndroidUtil.GetStatusBarHeight();

            return new Coordinates { X = x, Y = y };
        }

        //-------------------------------------------
        public Rectangle GetScreenFrame(VisualElement view)
        {
            var coordinates = GetScreenCoordinates(view);
            // Position comes from the native view, while size comes from the Forms element's own
            // Width and Height.
            return new Rectangle(coordinates.X, coordinates.Y, view.Width, view.Height);
        }

        //-------------------------------------------
        public double GetStatusBarHeight()
        {
            return AndroidUtil.GetStatusBarHeight();
        }
    }

    //-------------------------------------------
    public class AndroidCollectionViewDependecy : CollectionViewDependecy
    {
        public int GetFirstFullyVisibleItemIndex(CollectionView collectionView)
        {
            var recyclerView = GetRecyclerView(collectionView);
            // Delegates to RecyclerViewUtils, which returns -1 when no RecyclerView or linear
            // layout manager is found.
            return ViewUtils.RecyclerViewUtils.GetFirstFullyVisibleItemIndex(recyclerView);
        }
        
        public int GetLastFullyVisibleItemIndex(CollectionView collectionView)
        {
            var recyclerView = GetRecyclerView(collectionView);
            return ViewUtils.RecyclerViewUtils.GetLastFullyVisibleItemIndex(recyclerView);
        }
        
        public Xamarin.Forms.View GetViewOnIndex(CollectionView collectionView, int index)
        {
            var children = collectionView.LogicalChildren;
            // A header takes the first logical child, so item indices shift by one. Index 2 with a
            // header reads child 3.
            int indexWithHeader = index;

            if (collectionView.Header != null)
                indexWithHeader++;

            // An out-of-range index returns null instead of throwing.
            if (indexWithHeader >= 0 && indexWithHeader < children.Count)
                return children[indexWithHeader] as Xamarin.Forms.View;

            return null;
        }
        
        public bool IsLastItemFullyVisible(CollectionView collectionView)
        {
            var recyclerView = GetRecyclerView(collectionView);
            return ViewUtils.RecyclerViewUtils.IsLastItemFullyVisible(recyclerView);
        }

        public void ScrollTo(CollectionView collectionView, int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            // Index is moved up by one to skip the header row, only when there is a header.
            collectionView.ScrollTo(collectionView.Header != null ? index + 1 : index, groupIndex, position, animate);
        }
        
        
        private static LinearLayoutManager GetLayoutManager(CollectionView collectionView)
        {
            var recyclerView = GetRecyclerView(collectionView);
            // Null when there is no RecyclerView or its layout manager is not linear.
            return recyclerView?.GetLayoutManager() as LinearLayoutManager;
        }

        
        private static RecyclerView GetRecyclerView(CollectionView collectionView)
        {
            var renderer = Platform.GetRenderer(collectionView);
            if (renderer == null)
                return null;

            // Only renderers that are themselves a RecyclerView are handled. Anything else yields
            // null, which callers turn into -1 or "fully visible".
            if (renderer is RecyclerView recyclerView)
                return recyclerView;

            return null;
        }
    }

    //-------------------------------------------
    public class AndroidHorizontalListViewDependecy : HorizontalListViewDependecy
    {
        //-------------------------------------------
        public int GetFirstFullyVisibleItemIndex(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView)
        {
            var layoutManager = GetLayoutManager(horizontalListView);
            // Returns -1 when the list is not rendered or its layout manager is not linear.
            return layoutManager?.FindFirstCompletelyVisibleItemPosition() ?? -1;
        }

        //-------------------------------------------
        public int GetLastFullyVisibleItemIndex(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView)
        {
            var layoutManager = GetLayoutManager(horizontalListView);
            return layoutManager?.FindLastCompletelyVisibleItemPosition() ?? -1;
        }

        //-------------------------------------------
        public void SetHorizontalScrollBarVisibility(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView, ScrollBarVisibility scrollBarVisibility)
        {
            // Maps the visibility setting onto the RecyclerView's OverScrollMode. Default and any
            // unlisted value both give IfContentScrolls. Nothing changes before the renderer
            // exists.
            var recyclerView = GetRecyclerView(horizontalListView);
            if (recyclerView != null)
            {
                switch (scrollBarVisibility)
                {
                    case ScrollBarVisibility.Default:
                        recyclerView.OverScrollMode = OverScrollMode.IfContentScrolls;
                        break;
                    case ScrollBarVisibility.Always:
                        recyclerView.OverScrollMode = OverScrollMode.Always;
                        break;
                    case ScrollBarVisibility.Never:
                        recyclerView.OverScrollMode = OverScrollMode.Never;
                        break;
                    default:
                        recyclerView.OverScrollMode = OverScrollMode.IfContentScrolls;
                        break;
                }
            }
        }
        
        //-------------------------------------------
        public void SetVerticalScrollBarVisibility(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView, ScrollBarVisibility scrollBarVisibility)
        {
            // Uses the same OverScrollMode mapping as the horizontal setter.
            var recyclerView = GetRecyclerView(horizontalListView);
            if (recyclerView != null)
            {
                switch (scrollBarVisibility)
                {
                    case ScrollBarVisibility.Default:
                        recyclerView.OverScrollMode = OverScrollMode.IfContentScrolls;
                        break;
                    case ScrollBarVisibility.Always:
                        recyclerView.OverScrollMode = OverScrollMode.Always;
                        break;
                    case ScrollBarVisibility.Never:
                        recyclerView.OverScrollMode = OverScrollMode.Never;
                        break;
                    default:
                        recyclerView.OverScrollMode = OverScrollMode.IfContentScrolls;
                        break;
                }
            }
        }

        //-------------------------------------------
        public void SetDragDelay(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView, int delay)
        {
        }
        
        //-------------------------------------------
        private static LinearLayoutManager GetLayoutManager(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView)
        {
            var recyclerView = GetRecyclerView(horizontalListView);                
            return recyclerView?.GetLayoutManager() as LinearLayoutManager;
        }

        //-------------------------------------------
        private static RecyclerView GetRecyclerView(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView)
        {
            var renderer = Platform.GetRenderer(horizontalListView);
            if (renderer == null)
                return null;

            // The Sharpnado renderer exposes its RecyclerView as Control; any other renderer type
            // gives null.
            if (renderer is AndroidHorizontalListViewRenderer listViewRenderer)
                return listViewRenderer.Control;

            return null;
        }
        
        //-------------------------------------------
        public void SetOnScrolled(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView, System.EventHandler callback)
        {
        }

        //-------------------------------------------
        public void RemoveOnScrolled(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView, System.EventHandler callback)
        {
        }
        
        //-------------------------------------------
        public bool IsLastItemFullyVisible(Sharpnado.HorizontalListView.RenderedViews.HorizontalListView horizontalListView)
        {
            var layoutManager = GetLayoutManager(horizontalListView);
            // True when there is no layout manager, so an unrendered list counts as scrolled to
            // its end. With 10 items, it is true once position 9 is completely visible. An empty
            // list compares -1 with -1 and is also true.
            return layoutManager == null || layoutManager.FindLastCompletelyVisibleItemPosition() == layoutManager.ItemCount - 1;
        }
    }
}
