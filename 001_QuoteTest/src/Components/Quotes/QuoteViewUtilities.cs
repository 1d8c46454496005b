/*
 * Static helpers that open modal popups for a quote component: a quote menu whose callback
 * refreshes the component after a like, dislike or edit, and a menu for adding a quote to one of
 * the user's playlists from the library model.
 */
using System;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Scripts.Models.Library;
using Xamarin.Forms;

namespace QuoteTest.Components.Quotes
{
    public static class QuoteViewUtilities
    {
        public static void DoubleClick(QuoteComponent component)
        {
        }

        public static void ShareClicked(QuoteComponent component)
        {
        }

        public static void MenuClicked(QuoteComponent component, Scripts.Models.Playlists.PlaylistWrapper playlistWrapper)
        {
            PopupManager.PushModalAsync(new QuoteMenu(component.Quote, playlistWrapper, action =>
            {
                if (action == QuoteMenu.PerformedAction.LikedOrDisliked || action == QuoteMenu.PerformedAction.Edited)
                {
                    // Self-assignment runs the Quote setter again so the component reflects the
                    // changed quote; other menu actions leave it as it is.
                    component.Quote = component.Quote;
                }
            }, null), true);
        }

        public static void AddToPlaylistClicked(Scripts.Messages.Quote quote, Scripts.Models.Playlists.PlaylistWrapper currentPlaylist, Action<bool> callback)
        {
            PopupManager.PushModalAsync(new AddToPlaylistMenu(quote, currentPlaylist, LibraryModel.Instance.Library.UserPlaylists, callback), true);
        }
    }
}
