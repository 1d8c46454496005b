/*
 * Numbers the playlist kinds explicitly. The values skip 8 to 10 and 13, and AddNew is 1000.
 */
namespace QuoteTest.Scripts.Messages.Playlists
{
    public enum PlaylistType
    {
        DailyMix = 1,
        TopQuotes = 2,
        FriendLikes = 3,
        BookPlaylist = 4,
        TagPlaylist = 5,
        LikedPlaylist = 6,
        Custom = 7,
        QuoteRadio = 11,
        Author = 12,
        OwnQuotes = 14,
        AddNew = 1000,
        /// <summary>
        /// Declaring this member after AddNew does not change its value of 15, because every value
        /// here is explicit.
        /// </summary>
        CoreValuePlaylist = 15,
    }
}
