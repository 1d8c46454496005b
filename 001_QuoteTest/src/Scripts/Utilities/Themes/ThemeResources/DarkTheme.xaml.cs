/*
 * A resource dictionary whose entries come from its paired XAML markup.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Themes.ThemeResources
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            // Loads the XAML-defined resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
