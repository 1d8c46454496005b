/*
 * Groups the playlists of a library: one playlist of owned quotes plus three playlist lists. Each
 * list starts empty rather than null on a new instance.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Playlists;

namespace QuoteTest.Scripts.Messages
{
    public class Library
    {
        public Playlist ownQuotesPlaylist;
        public List<Playlist> subscribedPlaylists = new List<Playlist>();
        public List<Playlist> userPlaylists = new List<Playlist>();
        public List<Playlist> savedPlaylists = new List<Playlist>();
    }
}
