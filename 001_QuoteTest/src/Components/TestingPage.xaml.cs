/*
 * Loads the view's XAML markup and then gives the list element Lst two fixed strings as its items;
 * Lst only exists once InitializeComponent has run.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestingPage : ContentView
    {
        public TestingPage()
        {
            InitializeComponent();
            Lst.ItemsSource = new List<String>
            {
                "llalala","nbbbbb"
            };
        }
    }
}
