using Xamarin.Forms;
using QuoteTest.Components.Navigation;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace QuoteTest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageWithNavigation : TabbedPage
    {
        public MainPageWithNavigation()
        {
            // Must run before the next line, because the tab pages come from the XAML and fill
            // Children here.
            InitializeComponent();

            // Opens on the first tab; with no child pages declared, indexing Children[0] throws.
            CurrentPage = Children[0];
        }
    }
}
