/*
 * Shows one playlist in a large view. Setting Playlist fills the title and description labels,
 * hands the playlist to the nested PlaylistContent view, and hides the control when the value is
 * null. A click logs an analytics event, then opens the playlist in a popup.
 */
using System;
using System.ComponentModel;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BigPlaylistControl : ContentView
    {
        private PlaylistWrapper playlist;

        public PlaylistWrapper Playlist
        {
            get
            {
                return playlist;
            }
            set
            {
                playlist = value;

                // Visibility follows null-ness. After clearing, the early return leaves the labels
                // holding the previous playlist's text, hidden.
                IsVisible = playlist != null;

                if (playlist == null)
                {
                    return;
                }

                PlaylistTitle.Text = playlist.Name;
                Description.Text = playlist.Description;

                PlaylistContent.Playlist = playlist;
            }
        }

        public BigPlaylistControl()
        {
            InitializeComponent();
        }

        private async void OnClick(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackBigPlaylistClicked(Playlist);
            await PlaylistUtil.OpenPopup(playlist, true);
        }
    }
}
