/*
 * Shows a popup menu of actions for one playlist. It fills its XAML controls from a
 * PlaylistWrapper, and the playlist's flags and the dynamic settings decide which actions are
 * visible. Most handlers record an analytics tap, act through LibraryModel, PlaylistUtil or
 * ShareService, report a PerformedAction through the caller's callback, and then close the menu.
 * Playlist must be assigned only after InitializeComponent, because the setter redraws controls
 * that the XAML creates.
 */
using System;

using Acr.UserDialogs;
using Plugin.StoreReview;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Share;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Components.Popups.Playlists
{
    using Scripts.Messages;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaylistMenu : PopupPage
    {
        /// <summary>
        /// Outcome passed to the caller's callback so it can tell what the menu did; None means the
        /// menu was dismissed without an action.
        /// </summary>
        public enum PerformedAction
        {
            Deleted, Edited, SavedOrRmovedFromSave, SubscribeOrUnsubscribe, None
        }
        private const string SubscribeIcon = "\uF09A";
        private const string UnsubscribeIcon = "\uF09B";

        private PlaylistWrapper playlist;

        /// <summary>
        /// Null when the parameterless constructor is used, so every call goes through the
        /// null-conditional operator.
        /// </summary>
        private Action<PerformedAction> callback;
        public PlaylistWrapper Playlist
        {
            get => playlist;
            // Every assignment redraws the menu, so the value must be non-null because UpdateView
            // reads its properties.
            set
            {
                playlist = value;
                UpdateView();
            }
        }

        public PlaylistMenu()
        {
            InitializeComponent();
        }

        public PlaylistMenu(PlaylistWrapper wrapper, Action<PerformedAction> callback) : this()
        {
            Playlist = wrapper;
            this.callback = callback;
        }
        
        /// <summary>
        /// Lays out the children at the fixed design width and then scales MainContent to the real
        /// width, so the menu keeps its proportions on any screen.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scaleFactor = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainContent.Scale = scaleFactor;
        }

        /// <summary>
        /// Sets each control from the current playlist. For example, the radio entry is shown and
        /// enabled only for an Author playlist with EnabledAuthorRadio set.
        /// </summary>
        private void UpdateView()
        {
            if (Playlist.IsSubscribed)
            {
                AddToActive.Text = "Remove from Active";
                AddToActive.Glyph = UnsubscribeIcon;
            }
            else
            {
                AddToActive.Text = "Add to Active";
                AddToActive.Glyph = SubscribeIcon;
                // Only this branch sets visibility, so a subscribed playlist keeps whatever
                // visibility the button already had.
                AddToActive.IsVisible = Playlist.IsSubscribable;
            }

            if (Playlist.IsUsersPlaylist)
            {
                BtnDelete.IsVisible = true;
                BtnEdit.IsVisible = true;
            }
            else
            {
                BtnDelete.IsVisible = false;
                BtnEdit.IsVisible = false;
            }

            PlaylistInfo.Playlist = playlist;
            PlaylistName.Text = playlist.Name;
            Description.Text = playlist.Description;
            
            GoToArtistRadioHolder.IsEnabled = GoToArtistRadioHolder.IsVisible = playlist.Type == PlaylistType.Author && playlist.EnabledAuthorRadio;
            
            BtnSharePlaylist.IsVisible =
                SettingsModel.Instance.DynamicSettings.EnabledSharingPlaylistLink;
            
            // Runs last so the separator matches the final visibility of the option rows.
            MoreOptionsHolder.UpdateSeparator();
        }

        /// <summary>
        /// Tells the caller first, then closes the menu, then records the tap.
        /// </summary>
        public async void OnBtnCancelClicked(object sender, EventArgs e)
        {
            callback?.Invoke(PerformedAction.None);
            await PopupManager.PopModalAsync(true);
            
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.CancelPlaylistMenu);
        }

        /// <summary>
        /// Handles a swipe-dismiss the same way as Cancel but records no analytics.
        /// </summary>
        public async void OnSwiped(object sender, EventArgs e)
        {
            callback?.Invoke(PerformedAction.None);
            await PopupManager.PopModalAsync(true);
        }

        /// <summary>
        /// Only opens a confirmation dialog; the deletion happens in OnConfirmDelete when the
        /// dialog returns.
        /// </summary>
        void OnBtnDeleteClicked(object sender, EventArgs e)
        {
            var confirmConfig = new ConfirmConfig()
            {
                OkText = "Yes",
                CancelText = "Not Really",
                Title = "Are you sure that you want to delete this playlist?",
                OnAction = OnConfirmDelete
            };
            UserDialogs.Instance.Confirm(confirmConfig);
        }

        async void OnConfirmDelete(bool approved)
        {
            if (!approved) return;

            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.DeletePlaylistMenu);
            LibraryModel.Instance.DeletePlaylist(Playlist);
            callback?.Invoke(PerformedAction.Deleted);
            // Removes this page itself instead of popping, which closes the menu even if another
            // popup is on top.
            await PopupManager.RemovePageAsync(this, true);
        }

        async void OnBtnEditClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.EditPlaylistMenu);
            
            // Opens the editor on top of this menu, which stays open beneath it until
            // OnPlaylistEdited runs.
            await PopupManager.PushModalAsync(new EditPlaylistPopup(Playlist, null, OnPlaylistEdited));
        }

        /// <summary>
        /// Reports Edited and closes the menu whatever the edited flag says.
        /// </summary>
        async void OnPlaylistEdited(bool edited)
        {
            callback?.Invoke(PerformedAction.Edited);
            await PopupManager.RemovePageAsync(this, true);
        }

        async void OnGoToRadioPlaylist(object sender, EventArgs eventArgs)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.ArtistRadioPlaylistMenu);
            AnimationUtils.ButtonClickAnimation(GoToArtistRadioHolder);
            // Closes the menu before opening the radio popup, which is looked up by the playlist
            // name.
            await PopupManager.PopModalAsync(true);
            await PlaylistUtil.OpenAuthorRadioPlaylistPopup(playlist.Name);
        }

        /// <summary>
        /// Shares the configured URL with the hashed playlist id appended; the menu stays open and
        /// the callback is not called.
        /// </summary>
        void OnBtnSharePlaylist(object sender, EventArgs eventArgs)
        {
            ShareService.ShareText(SettingsModel.Instance.DynamicSettings.PlaylistShareUrl +
                                   ShareService.ConvertIdToHash(playlist.Id));
            AnalyticsTracker.SendEvent("SharePlaylistUrl", "playlistId", playlist.Id.ToString());
        }

        async void OnBtnSubscribeClicked(object sender, System.EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.SubscribePlaylistMenu);
            // Waits for the subscription attempt to finish before it reports
            // SubscribeOrUnsubscribe and closes the menu.
            await PlaylistUtil.TrySubscribePlaylist(Playlist);
            callback?.Invoke(PerformedAction.SubscribeOrUnsubscribe);
            await PopupManager.RemovePageAsync(this, true);
        }
    }
}
