/*
 * Shows the user's quote collections and lets them add quotes and playlists. The constructor
 * subscribes to the shared library model's update event, and each update rebuilds the list shown
 * in QuoteCollections. The add-quote and add-playlist buttons check limits or feature access
 * before opening their edit popups. Tapping a collection opens it through PlaylistUtil.
 */
#region using

using System;
using System.Collections.Generic;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Grid = Xamarin.Forms.Grid;

using QuoteTest.Scripts.Models.Playlists;

#endregion

namespace QuoteTest.Components.Library
{
    public partial class LibraryQuotesPage : ContentView
    {
        public LibraryQuotesPage()
        {
            InitializeComponent();
            // The view subscribes before the first fill, so any later library change rebuilds the
            // list.
            LibraryModel.Instance.ModelUpdated += UpdateView;
            
            PopulateMyQuoteCollections();
        }

        #region BUTTON_CALLBACKS

        private async void BtnAddQuote_Clicked(object sender, EventArgs e)
        {
            // When no more quotes can be created, users with every feature unlocked only get a
            // limit toast. Everyone else is sent to the premium prompt.
            if (!LibraryModel.Instance.CanCreateQuote)
            {
                if (UserModel.Instance.HasUnlockedAllFeatures)
                {
                    await PopupManager.PushModalAsync(new Toast("You reached maximum number of created wisdoms!", "\uF341", null, null), true);
                    return;
                }
                
                GoPremiumReasonsExtensions.GoPremiumHelper.ClickedLockedContent(GoPremiumReason.AddQuoteFromCamera);
                return;
            }
            
            await PopupManager.PushModalAsync(new EditQuotePopup(new Quote(), true, null), true);
        }

        private async void BtnAddPlaylist_Clicked(object sender, EventArgs e)
        {
            // The edit popup opens only when the awaited feature check returns true.
            if (await ProgressionUtil.CanUseFeature(Scripts.Messages.AppMechanics.FeatureId.CreateQuotePlaylist, GoPremiumReason.CreateQuotePlaylist))
            {
                await PopupManager.PushModalAsync(new EditPlaylistPopup(null, null, null), true);
            }
        }

        #endregion
        
        private void UpdateView()
        {
            PopulateMyQuoteCollections();
        }

        private void PopulateMyQuoteCollections()
        {
            // A fresh list is built on each call and then assigned as ItemsSource. Its order is
            // the liked playlist, then owned quotes, then saved playlists, then user playlists.
            var playlists = new List<PlaylistWrapper>();
            playlists.Add(PlaylistsModel.Instance.LikedQuotesPlaylist);
            playlists.Add(LibraryModel.Instance.Library.OwnedQuotes);
            playlists.AddRange(LibraryModel.Instance.Library.SavedPlaylists);
            playlists.AddRange(LibraryModel.Instance.Library.UserPlaylists);
            QuoteCollections.ItemsSource = playlists;
        }

        ~LibraryQuotesPage()
        {
            // Removes the handler added in the constructor.
            LibraryModel.Instance.ModelUpdated -= UpdateView;
        }
        
        private async void OnPlaylistClicked(object sender, EventArgs e)
        {
            // Taps from a sender that is not a View, or whose binding context is not a
            // PlaylistWrapper, are ignored.
            var playlistWrapper = (sender as View)?.BindingContext as PlaylistWrapper;
            if (playlistWrapper != null)
            {
                await PlaylistUtil.OpenPopup(playlistWrapper, true);
            }
        }
    }
}
