// Stand-in of the Android host: Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer (base of a bottom tab bar renderer).
using Android.Content;
using Android.Views;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class TabbedPageRenderer : ViewGroup
    {
        public TabbedPageRenderer(Context context)
            : base(context)
        {
        }

        public ViewGroup ViewGroup => this;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
        }

        protected virtual bool OnNavigationItemSelected(IMenuItem item)
        {
            return true;
        }
    }
}
