/*
 * Shows a playlist as a list cell with its name and quote count, and opens a modal PlaylistView
 * for that playlist when the cell is tapped.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Scripts.Models.Playlists;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Playlists
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KindlePlaylistPreviewRenderer : ViewCell
	{
        public KindlePlaylistPreviewRenderer ()
		{
            this.InitializeComponent ();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            PlaylistWrapper item = BindingContext as PlaylistWrapper;
            // If the binding context is null or not a PlaylistWrapper, the labels keep whatever
            // text they already had.
            if (item == null)
                return;
            this.playlistName.Text = item.Name;
            // For example, three quotes display as "3 Wisdoms".
            this.numOfQuotes.Text = item.Quotes.Count.ToString() + " Wisdoms";
        }

        protected async void OnViewCellTapped(object sender, EventArgs e)
        {
            PlaylistWrapper playlist = BindingContext as PlaylistWrapper;

            // The new view gets the same wrapper that is bound to this cell.
            await PopupManager.PushModalAsync(new PlaylistView { Playlist = playlist }, true);
        }
    }
}
