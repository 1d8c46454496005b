using System.Collections.Generic;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models.Playlists;

namespace QuoteTest.Scripts.Models.Library
{
    /// <summary>
    /// Holds the library's lists; the list instances are fixed after construction, but their
    /// contents are changed in place by LibraryModel.
    /// </summary>
    public class LibraryWrapper
    {
        public List<PlaylistWrapper> SubscribedPlaylists { get; private set; }
        public List<PlaylistWrapper> UserPlaylists { get; private set; }
        public List<PlaylistWrapper> SavedPlaylists { get; private set; }
        public PlaylistWrapper OwnedQuotes { get; private set; }

        /// <summary>
        /// For the older library page's "previous" tab; the library message of this version has
        /// no such list, so it stays empty.
        /// </summary>
        public List<PlaylistWrapper> PrevioslySubscribed { get; } = new List<PlaylistWrapper>();

        /// <summary>
        /// Stores the given lists as they are, with no copy and no null check.
        /// </summary>
        public LibraryWrapper(List<PlaylistWrapper> savedPlaylists,
            List<PlaylistWrapper> subscribedPlaylists,
            List<PlaylistWrapper> userPlaylists,
            PlaylistWrapper ownedQuotes)
        {
            SubscribedPlaylists = subscribedPlaylists;
            UserPlaylists = userPlaylists;
            SavedPlaylists = savedPlaylists;
            OwnedQuotes = ownedQuotes;
        }
    }
}
