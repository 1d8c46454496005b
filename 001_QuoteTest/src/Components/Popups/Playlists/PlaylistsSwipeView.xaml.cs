/*
 * Shows a single playlist in a popup and lets the user add it to or remove it from their active
 * playlists. Setting Playlist rebuilds the whole view: the cover quotes, a two-page swipe list,
 * the subscribe button's label and glyph, and a footer of similar playlists. The button handlers
 * read Playlist directly, so it must be set before the user can tap anything. Subscription changes
 * go through LibraryModel. When subscribing is refused, the user gets either a premium prompt or a
 * toast. Swiping the page closes it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Components.Utilities;
using System.Collections.Generic;
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.Quotes;
using Rg.Plugins.Popup.Pages;
using QuoteTest.Components.Playlists;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Payments;

namespace QuoteTest.Components.Popups.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaylistsSwipeView : PopupPage
    {
        PlaylistWrapper playlist;

        /// <summary>
        /// Glyphs for the subscribe button's font image; UpdateSubscribeButton picks one of them
        /// based on IsSubscribed.
        /// </summary>
        private const string SubscribeIcon = "\uf09a";
        private const string UnsubscribeIcon = "\uf09b";

        public PlaylistWrapper Playlist {
            get {
                return playlist;
            }
            // Every assignment triggers a full view rebuild through UpdatePlaylistView.
            set {
                playlist = value;
                UpdatePlaylistView();
            }
        }

        public PlaylistsSwipeView()
        {
            InitializeComponent();
            // Pads the bottom of the content by PopupManager.TabHeight.
            MainContent.Margin = new Thickness(0,0,0,PopupManager.TabHeight);
            Lst.IsVerticalSwipeEnabled = false;
        }

        /// <summary>
        /// The casts assume the button's ImageSource is a FontImageSource; any other source type
        /// throws InvalidCastException.
        /// </summary>
        void UpdateSubscribeButton()
        {
            if (Playlist.IsSubscribed) {
                BtnSubscribe.Text = "Remove from Active";
                ((FontImageSource)BtnSubscribe.ImageSource).Glyph = UnsubscribeIcon;
            }
            else {
                BtnSubscribe.Text = "Add to Active";
                ((FontImageSource)BtnSubscribe.ImageSource).Glyph = SubscribeIcon;
            }
        }

        async void UpdatePlaylistView()
        {
            coverView.Quotes = playlist.Quotes;

            // Both entries carry the same playlist, and Type tells the renderer which page to
            // draw: Overview comes first, then Content.
            Lst.ItemsSource = new List<PlaylistHeaderCaroselRenderer.Data>() {
                    new PlaylistHeaderCaroselRenderer.Data() {
                        Playlist = playlist,
                        Type = PlaylistHeaderCaroselRenderer.DataType.Overview,
                    },
                    new PlaylistHeaderCaroselRenderer.Data()
                    {
                        Playlist = playlist,
                        Type = PlaylistHeaderCaroselRenderer.DataType.Content,
                    }
            };

            var c = Utilities.IndicatorControlUtil.Get();
            Lst.Children.Add(c);

            UpdateSubscribeButton();

            // The footer is shown only for a non-empty list. A null list also skips the loop
            // below, while an empty list leaves the footer hidden with no children.
            footer.IsVisible = playlist.SimilarPlaylists != null && playlist.SimilarPlaylists.Count > 0;
            if (playlist.SimilarPlaylists != null) {
                foreach (var p in playlist.SimilarPlaylists) {
                    footerLists.Children.Add(new SimplePlaylistControl() {
                        WidthRequest = 70,
                        TitleFontSize = 12,
                        Playlist = p
                    });
                }
            }
        }

        public void OnSwiped(object sender, EventArgs e)
        {
            CloseButton.Close(sender);
        }

        private async void OnBtnSubscribeClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.SubscribeButton);
            // If the playlist is subscribed, it is unsubscribed. Otherwise it is subscribed when
            // LibraryModel allows it. If not allowed, users lacking all features see the premium
            // prompt, and the rest see the limit toast.
            if (Playlist.IsSubscribed) {
                await LibraryModel.Instance.UnsubscribeToPlaylist(Playlist);
            }
            else {
                if (LibraryModel.Instance.CanSubscribeToPlaylist(Playlist)) {
                    await LibraryModel.Instance.SubscribeToPlaylist(Playlist);
                }
                else {
                    if (!UserModel.Instance.HasUnlockedAllFeatures) {
                        GoPremiumReasonsExtensions.GoPremiumHelper.ClickedLockedContent(GoPremiumReasons.AddToActive);
                    }
                    else {
                        await PopupManager.PushModalAsync(new Toast("You reached maximum number of active playlists!","\uf341",null,null));
                    }
                    // The subscription state is unchanged here, so returning skips the button
                    // refresh.
                    return;
                }
            }
            // Runs after the awaited change so the label and glyph show the new IsSubscribed
            // value.
            UpdateSubscribeButton();
        }

        private async void OnBtnMoreOptionsClicked(object sender, EventArgs e)
        {
            await PopupManager.PushModalAsync(new PlaylistMenu(Playlist, null));
        }

        private void OnQuoteBtnMoreClicked(object sender, EventArgs e)
        {
            // The `as` cast passes null when the sender is not a QuoteComponent.
            QuoteViewUtilities.MenuClicked(sender as QuoteComponent,playlist);
        }
    }
}
