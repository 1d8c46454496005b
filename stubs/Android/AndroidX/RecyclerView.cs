// Stand-in of the Android host: AndroidX RecyclerView and LinearLayoutManager.
using Android.Content;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : Android.Views.ViewGroup
    {
        public RecyclerView(Context context)
            : base(context)
        {
        }

        /// <summary>Null: this host lays out no items.</summary>
        public LayoutManager GetLayoutManager() => null;

        public abstract class LayoutManager : Java.Lang.Object
        {
            public int ItemCount { get; set; }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public int FindFirstCompletelyVisibleItemPosition() => -1;

        public int FindLastCompletelyVisibleItemPosition() => -1;
    }
}
