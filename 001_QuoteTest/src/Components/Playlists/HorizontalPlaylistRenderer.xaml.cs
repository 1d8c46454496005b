/*
 * Renders one playlist as a tile: with no playlist bound it shows only the create-new view,
 * otherwise the name, image and a subtitle chosen by the playlist's kind. While the view has a
 * parent it redraws on each playlist-model update. Liked-quote notifications are listened to only
 * while the bound playlist is the liked playlist. Taps are forwarded to OnClicked subscribers.
 */
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalPlaylistRenderer : ContentView
    {
        public event EventHandler OnClicked;

        private PlaylistWrapper playlist;

        public HorizontalPlaylistRenderer()
        {
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Removing before adding keeps at most one handler per instance when the parent
            // changes repeatedly; a null parent leaves both events unsubscribed.
            PlaylistsModel.Instance.ModelUpdated -= UpdateView;
            QuotesModel.Instance.OnLikedHappend -= UpdateForLikedQuotes;

            if (Parent != null)
            {
                PlaylistsModel.Instance.ModelUpdated += UpdateView;
                UpdateView();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any context that is not a PlaylistWrapper becomes null, which shows the create-new
            // view.
            playlist = BindingContext as PlaylistWrapper;

            UpdateView();
        }

        private void UpdateView()
        {
            // Dropped on every refresh and re-added only for the liked playlist, so handlers never
            // stack and other playlists stop reacting to likes.
            QuotesModel.Instance.OnLikedHappend -= UpdateForLikedQuotes;

            if (playlist == null)
            {
                PlaylistContent.IsVisible = false;
                CreateNew.IsVisible = true;
                return;
            }

            CreateNew.IsVisible = false;
            PlaylistContent.IsVisible = true;

            lblName.Text = playlist.Name;
            playlistImage.Playlist = playlist;

            // Subtitle precedence is user's own, then liked count, then saved, then description.
            if (playlist.IsUsersPlaylist)
            {
                lblSubtitle.Text = "Created by You";
                return;
            }

            if (playlist.Type == PlaylistType.LikedPlaylist)
            {
                // For example, a NumOfQuote of 12 gives "12 Quotes".
                lblSubtitle.Text = string.Format("{0} Quotes", playlist.NumOfQuote);

                QuotesModel.Instance.OnLikedHappend += UpdateForLikedQuotes;

                return;
            }

            if (playlist.IsSaved)
            {
                lblSubtitle.Text = "Saved by You";
                return;
            }

            lblSubtitle.Text = playlist.Description;
        }

        private void OnTapped(object sender, EventArgs args) => OnClicked?.Invoke(sender, args);

        ~HorizontalPlaylistRenderer()
        {
            PlaylistsModel.Instance.ModelUpdated -= UpdateView;
            QuotesModel.Instance.OnLikedHappend -= UpdateForLikedQuotes;
        }

        void UpdateForLikedQuotes() => UpdateView();
    }
}
