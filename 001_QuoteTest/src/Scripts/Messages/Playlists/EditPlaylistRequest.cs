/*
 * Request sending a whole Playlist to Url for editing; the reply has no fields.
 */
namespace QuoteTest.Scripts.Messages.Playlists
{
    public class EditPlaylistRequest
    {
        public static string Url { get { return "/playlist/edit"; } }
        
        public Playlist playlist;
    }
    
    public class EditPlaylistResponse
    {
    }
}
