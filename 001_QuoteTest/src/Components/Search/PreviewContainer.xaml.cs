/*
 * Keeps a view switcher showing the page that matches the selected tab of a tab host, both
 * declared in the XAML; OnInitalized puts both back on their first entry.
 */
using QuoteTest.Components.Utilities;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewContainer : ContentView
    {
        public PreviewContainer()
        {
            InitializeComponent();
        }

        public void OnInitalized() {
            Switcher.SelectedIndex = 0;
            TabHost.SelectedIndex = 0;
        }

        private void TabHost_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change on the tab host reaches this handler, so only selected-index
            // changes are copied to the switcher.
            if (TabHostView.SelectedIndexProperty.PropertyName.Equals(e.PropertyName))
            {
                Switcher.SelectedIndex = TabHost.SelectedIndex;
            }
        }
    }
}
