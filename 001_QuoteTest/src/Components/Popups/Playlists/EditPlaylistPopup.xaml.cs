/*
 * Shows a popup that creates a new playlist when no playlist is passed in, or edits the given one,
 * and can preview a quote to go into a new playlist. The constructor stores its arguments, then
 * UpdateView fills the title, entries and button from them. The action button saves through
 * LibraryModel, reports true to the callback, closes the popup and shows a success toast. Swiping,
 * tapping the background or pressing back reports false instead.
 */
using System;
using System.Collections.Generic;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace QuoteTest.Components.Popups.Playlists
{
    public partial class EditPlaylistPopup : PopupPage
    {
        /// <summary>
        /// Null selects create mode; after a create it holds the newly built wrapper.
        /// </summary>
        PlaylistWrapper playlist;
        Quote quote;
        /// <summary>
        /// Gets true after a save and false on each dismissal path.
        /// </summary>
        Action<bool> callback;

        /// <summary>
        /// Only builds the XAML controls; the fields stay null and UpdateView is not run here.
        /// </summary>
        public EditPlaylistPopup()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before UpdateView writes
        /// to them.
        /// </summary>
        public EditPlaylistPopup(PlaylistWrapper playlist, Quote quote = null, Action<bool> callback = null) : this()
        {
            this.playlist = playlist;
            this.quote = quote;
            this.callback = callback;

            UpdateView();
        }

        void UpdateView()
        {
            if (playlist == null)
            {
                Title.TitleText = "Create Playlist";
                EntryName.Placeholder = "Enter playlist name...";
                EntryDescription.Placeholder = "Enter playlist description...";
                BtnAction.Text = "CREATE";
            }
            else
            {
                Title.TitleText = "Edit Playlist";
                EntryName.Text = playlist.Name;
                EntryDescription.Text = playlist.Description;
                BtnAction.Text = "SAVE";
            }

            if (quote != null)
            {
                Quote.Quote = quote;
            }
            else
            {
                Quote.IsVisible = false;
            }

            // In create mode the name entry starts empty, so the button starts disabled until a
            // name is typed.
            BtnAction.IsEnabled = !string.IsNullOrEmpty(EntryName.Text);
        }

        void OnNameTextChanged(object sender, EventArgs e)
        {
            // IsNullOrEmpty does not trim, so a name of only spaces still enables the button.
            BtnAction.IsEnabled = !string.IsNullOrEmpty(EntryName.Text);
        }

        public async void OnSwiped(object sender, EventArgs e)
        {
            callback?.Invoke(false);
            await PopupManager.RemovePageAsync(this, true);
        }

        public async void OnBtnActionClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.EditPlaylistBtnAction);
            
            if (playlist == null)
            {
                playlist = new PlaylistWrapper(-1, EntryName.Text, PlaylistType.Custom, EntryDescription.Text);
                // The new playlist starts with the given quote as its only quote, or with an empty
                // list when there is none.
                var quotes = new List<Quote>();
                if (quote != null)
                {
                    quotes.Add(quote);
                }
                playlist.UpdateQuotes(quotes);
                LibraryModel.Instance.CreatePlaylist(playlist);
            }
            else
            {
                playlist.Update(EntryName.Text, EntryDescription.Text);
                // The edit is awaited so it finishes before the callback runs and the popup
                // closes.
                await LibraryModel.Instance.EditPlaylist(playlist);
            }

            // The callback runs before the popup is removed and before the toast is pushed.
            callback?.Invoke(true);
            await PopupManager.RemovePageAsync(this, true);
            if (quote != null)
            {
                await PopupManager.PushModalAsync(Toast.Success($"Playlist {playlist.Name} is created and wisdom is added!", null), true);
            }
            else
            {
                await PopupManager.PushModalAsync(Toast.Success($"Playlist {playlist.Name} is created!", null), true);
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Content is laid out at the fixed MadeForWidth and scaled to the real width.
            double scaleFactor = ViewUtility.CalculateScaleForWidth(width);
            if (Device.RuntimePlatform == Device.iOS)
            {
                var safeArea = this.On<iOS>().SafeAreaInsets();
                var emptyWidth = width - ViewUtility.MadeForWidth;
                // Centers the fixed-width content: if the page is 40 wider than MadeForWidth, x
                // moves right by 20.
                x += emptyWidth * 0.5;
                y += safeArea.Top;
                // Shrinks the height by both safe-area insets so content stays out of the top and
                // bottom insets.
                height -= safeArea.Bottom + safeArea.Top;
            }
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainContent.ScaleX = scaleFactor;
            ContentHolder.ScaleY = scaleFactor;
            BtnAction.ScaleY = scaleFactor;
        }

        protected override bool OnBackgroundClicked()
        {
            // Reports false before the base class handles the tap.
            callback?.Invoke(false);
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            callback?.Invoke(false);
            return base.OnBackButtonPressed();
        }
    }
}
