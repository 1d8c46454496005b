/*
 * Enumerates eight carousel reasons in declaration order, so AuthorRadio has value 7.
 */
namespace QuoteTest.Scripts.Payments
{
    public enum GoPremiumReasonCarousel
    {
        //0
        UnlockAll,
        SaveAllNotes,
        LikeAll,
        FullPlaylistControl,
        Books,
        CustomizeActivePlaylist,
        WisdomChain,
        AuthorRadio
    }
}
