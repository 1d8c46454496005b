/*
 * Shows one page of a playlist header carousel, chosen by the item's DataType: an overview, the
 * full description, or a list of similar playlists, each filled from the PlaylistWrapper. Every
 * binding context change stores the new Data and redraws. A wiki link appears for author playlists
 * that have one, and tapping it opens that link.
 */
using QuoteTest.Components.Playlists;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models.Playlists;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaylistHeaderCaroselRenderer : ContentView
    {
        public enum DataType { Overview, Content, SimilarContent }

        public class Data
        {
            public PlaylistWrapper Playlist;

            public DataType Type;
        }

        private Data data;

        public PlaylistHeaderCaroselRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context that is not a Data gives null, so UpdateView returns early and the view
            // keeps whatever it last showed.
            data = BindingContext as Data;

            UpdateView();
        }

        private void UpdateView()
        {
            if (data == null)
                return;

            switch (data.Type)
            {
                case DataType.Overview:
                    PlaylistOverview.IsVisible = true;
                    PlaylistContent.IsVisible = false;
                    SimilarPlaylistsContent.IsVisible = false;
                    // Only this case sets the author label; the other cases leave it as it was.
                    lblAuthor.IsVisible = false;

                    PlaylistInfo.Playlist = data.Playlist;
                    LblTitle.Text = data.Playlist.CoverTitle;

                    ShortDescription.Text = data.Playlist.ShortDescription;
                    // Hidden when the short description is null, empty or whitespace only.
                    ShortDescription.IsVisible = !string.IsNullOrEmpty(data.Playlist.ShortDescription) && !string.IsNullOrWhiteSpace(data.Playlist.ShortDescription);
                    break;
                case DataType.Content:
                    PlaylistOverview.IsVisible = false;
                    PlaylistContent.IsVisible = true;
                    SimilarPlaylistsContent.IsVisible = false;

                    Description.Text = data.Playlist.Description;
                    break;
                case DataType.SimilarContent:
                    PlaylistOverview.IsVisible = false;
                    PlaylistContent.IsVisible = false;
                    SimilarPlaylistsContent.IsVisible = true;

                    // True when at least one similar playlist is not an Author playlist. For
                    // example, 1 Author out of 3 gives 1 != 3, so true; 3 Authors out of 3 gives
                    // false.
                    bool hasAuthorButNotAllInSimilar = data.Playlist.SimilarPlaylists.Count(p => p.Type == PlaylistType.Author) != data.Playlist.SimilarPlaylists.Count;
                    // The template is rebuilt on each update, and every item control gets the same
                    // captured flag.
                    similarPlaylists.ItemTemplate = new DataTemplate(delegate
                    {
                        return new SimplePlaylistControl()
                        {
                            VerticalOptions = LayoutOptions.Start,
                            ExpandedAndContentCentered = hasAuthorButNotAllInSimilar,
                            TitleFontSize = 12,
                            WidthRequest = 70,
                        };
                    });

                    similarPlaylists.ItemsSource = data.Playlist.SimilarPlaylists;
                    break;
            }

            // Runs after every case, so the wiki link's visibility is always reset from the
            // current playlist.
            wikiLink.IsVisible = !string.IsNullOrEmpty(data.Playlist.WikiLink) && data.Playlist.Type == PlaylistType.Author;
        }

        private async void OnLinkTapped(object sender, EventArgs args)
        {
            // Opens the link of whatever Data is bound at the moment of the tap.
            await Launcher.OpenAsync(data.Playlist.WikiLink);
        }
    }
}
