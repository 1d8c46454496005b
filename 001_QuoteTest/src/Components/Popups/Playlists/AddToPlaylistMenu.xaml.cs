/*
 * Lets the user add a quote to one of their custom playlists or create a new one for it. The list
 * begins with a null placeholder row, followed by custom playlists with the most recently updated
 * first. Tapping a real playlist adds the quote, reports true through the callback, closes the
 * popup and shows a toast. Tapping the placeholder checks feature access and opens the playlist
 * editor, whose close handler reports back and closes this menu. Cancel reports false.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;

namespace QuoteTest.Components.Popups.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddToPlaylistMenu : PopupPage
    {
        Action<bool> callback;
        Quote quote;
        PlaylistWrapper playlist;

        public AddToPlaylistMenu()
        {
            InitializeComponent();
        }

        public AddToPlaylistMenu(Quote quote, PlaylistWrapper playlist, List<PlaylistWrapper> customPlaylists, Action<bool> callback)
            : this()
        {
            this.callback = callback;
            this.quote = quote;
            this.playlist = playlist;

            List<PlaylistWrapper> list = new List<PlaylistWrapper>();
            // The null entry is the "create playlist" row, and OnPlaylistClicked treats any row
            // whose binding context is not a PlaylistWrapper as that row.
            list.Add(null);// starting empty
            if (customPlaylists != null)
            {
                // Sorts the caller's list in place, newest first, because p2 is compared to p1.
                customPlaylists.Sort((p1, p2) => p2.LastTimeUpdated.CompareTo(p1.LastTimeUpdated));
                list.AddRange(customPlaylists);
            }

            LstPlaylists.ItemsSource = list;
        }

        async void CreatePlaylistClosed(bool isCreated)
        {
            // If the editor closed without creating a playlist, this menu stays open and the
            // callback is not invoked.
            if (isCreated)
            {
                callback?.Invoke(isCreated);
                // This removal is not awaited and runs without animation.
                PopupManager.RemovePageAsync(this, false);
            }
        }

        public async void OnBtnCancelClicked(object sender, EventArgs e)
        {
            callback?.Invoke(false);
            await PopupManager.RemovePageAsync(this, true);
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.CancelAddToPlaylistMenu);
        }

        async void OnPlaylistClicked(object sender, EventArgs args)
        {
            object menuItem = (sender as View)?.BindingContext;
            var selectedList = menuItem as PlaylistWrapper;
            if (selectedList != null)
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.SelectedAddQuoteToPlaylist);

                PlaylistsModel.Instance.AddQuoteToPlaylist(quote, selectedList);

                // The callback fires before the popup is removed.
                callback?.Invoke(true);
                await PopupManager.RemovePageAsync(this, true);
                await PopupManager.PushModalAsync(Toast.Success($"Wisdom added to {selectedList.Name}!", null), true);
            }
            else
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.CreatePlaylistToAddQuote);
                // When the feature is not allowed, nothing further happens here and the menu stays
                // open.
                if (await ProgressionUtil.CanUseFeature(FeatureId.CreateQuotePlaylist, GoPremiumReason.AddToActive))
                {
                    await PopupManager.PushModalAsync(new EditPlaylistPopup(null, quote, CreatePlaylistClosed), true);
                }
            }
        }
    }
}
