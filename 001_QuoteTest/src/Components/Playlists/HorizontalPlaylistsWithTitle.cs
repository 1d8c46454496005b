/*
 * Fills a titled playlist list and its placeholder text from a Data binding context, and forwards
 * playlist clicks to subscribers of OnPlaylistClickedHandler.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Models.Playlists;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalPlaylistsWithTitle : ContentView
    {
        public class Data
        {
            public List<PlaylistWrapper> playlists;
            public String Title;
			public String EmptyPlaceholder;
        }

        public event EventHandler OnPlaylistClickedHandler;

        public HorizontalPlaylistsWithTitle()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var data = BindingContext as Data;
            // Any other binding context, including null, leaves the items, title and placeholder
            // as they were.
            if (data == null) return;

            Playlists.ItemsSource = data.playlists;

            lblTitle.Text = data.Title;
			EmptyPlaceholderLabel.Text = data.EmptyPlaceholder;
        }

        private void OnPlaylistClicked(object sender, EventArgs args)
        {
            // Passes the incoming sender and args through unchanged rather than substituting this
            // view as sender.
            OnPlaylistClickedHandler?.Invoke(sender, args);
        }
    }
}
