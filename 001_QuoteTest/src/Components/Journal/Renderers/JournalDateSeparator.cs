/*
 * Shows a journal date heading: when the binding context becomes a JournalDateSeparatorEntry, the
 * label gets the entry's date and a top margin based on its position. Any other context leaves the
 * label unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Journal;

namespace QuoteTest.Components.Journal.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalDateSeparator : ContentView
    {
        public JournalDateSeparator()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is JournalDateSeparatorEntry entry)
            {
                // The invariant culture keeps the month abbreviation the same on every device
                // locale, so March 5 shows as "Mar 05.".
                this.DateLabel.Text = entry.Time.ToString("MMM dd.", CultureInfo.InvariantCulture);
                // Index 0 sits flush at the top, while every later separator gets a 40-unit gap
                // above it.
                if (entry.Index > 0)
                {
                    this.DateLabel.Margin = new Thickness(16, 40, 16, 0);
                }
                else
                {
                    this.DateLabel.Margin = new Thickness(16, 0, 16, 0);
                }
            }
        }
    }
}
