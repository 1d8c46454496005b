// Stand-in of Sharpnado.HorizontalListView: its shared-code initializer and the HorizontalListView view.
using System.Collections;
using Xamarin.Forms;

namespace Sharpnado.HorizontalListView
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
        }
    }
}

namespace Sharpnado.HorizontalListView.RenderedViews
{
    public class HorizontalListView : View
    {
        public IEnumerable ItemsSource { get; set; }
    }
}
