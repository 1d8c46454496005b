/*
 * Shows a tab bar that drives a view switcher, both starting on the first tab, and lays content
 * out at a fixed design width, then scales it to the real width.
 */
using QuoteTest.Scripts.Utilities;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.NavigationPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LibraryView : ContentView
    {
        public LibraryView()
        {
            InitializeComponent();
            Switcher.SelectedIndex = 0;
            TabHost.SelectedIndex = 0;
        }
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            // Height is divided by the scale so that, after scaling, it fills the view; with scale
            // 2, height 800 lays out as 400.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }
        private void TabHost_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a SelectedIndex change is copied to Switcher; other property changes are
            // ignored.
            if (TabHostView.SelectedIndexProperty.PropertyName.Equals(e.PropertyName))
            {
                Switcher.SelectedIndex = TabHost.SelectedIndex;
            }
        }
    }
}
