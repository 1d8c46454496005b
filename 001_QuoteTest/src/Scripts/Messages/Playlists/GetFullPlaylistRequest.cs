/*
 * Request for a playlist by id at Url, and the reply carrying the full Playlist.
 */
namespace QuoteTest.Scripts.Messages.Playlists
{
    public class GetFullPlaylistRequest
    {
        public static string Url { get { return "/playlist/get_full"; } }

        public long playlistId;
    }

    public class GetFullPlaylistResponse
    {
        public Playlist playlist;
    }
}
