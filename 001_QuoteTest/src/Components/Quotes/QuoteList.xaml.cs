/*
 * Shows a list of quotes by rebuilding a child layout: each assignment to Quotes discards the
 * current children and adds one QuoteComponent per quote, in list order.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuoteList : ContentView
    {
        public List<Quote> Quotes
        {
            set
            {
                // Clearing first makes each reassignment replace the shown quotes rather than
                // append to them.
                quoteList.Children.Clear();
                foreach (var quote in value)
                {
                    quoteList.Children.Add(new QuoteComponent
                    {
                        Quote = quote
                    });
                }
            }
        }

        public QuoteList()
        {
            InitializeComponent();
        }
    }
}
