/*
 * A tappable Xamarin.Forms view that opens the add-quote-or-collection popup, paired with a
 * template selector for the list that shows it. The selector gives PlaylistWrapper items the
 * collection template and every other item the add template.
 */
using QuoteTest.Components.Popups.Quotes;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.LifePrinciples.Renderers.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddQuoteCollectionRenderer : ContentView
    {
        public AddQuoteCollectionRenderer()
        {
            InitializeComponent();
        }

        async void OnTapped(object sender, EventArgs e)
        {
            await AddQuoteOrCollectionPopup.Show();
        }
    }

    public class QuoteCollectionDataSelector : DataTemplateSelector
    {

        public DataTemplate AddQuoteCollectionTemplate { get; set; }

        public DataTemplate QuoteCollectionTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is Scripts.Models.Playlists.PlaylistWrapper)
                return QuoteCollectionTemplate;

            // Any other item, null included, falls through to the add template.
            return AddQuoteCollectionTemplate;
        }
    }
}
