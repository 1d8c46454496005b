/*
 * Request for an author's radio playlist for a given user, and its reply, whose playlist starts
 * null and whose recommendation list starts empty rather than null.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.Playlists
{
    public class GetAuthorRadioPlaylistRequest
    {
        public static string Url { get { return "/author/get_radio"; } }
        public string author;
        public long userId;
    }

    public class GetAuthorRadioPlaylistResponse
    {
        public Playlist playlist = null;
        public List<Playlist> recommendedPlaylists = new List<Playlist>();
    }
}
