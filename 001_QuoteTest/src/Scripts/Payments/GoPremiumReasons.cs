/*
 * Enumerates twenty reasons, valued zero to nineteen by declaration order.
 */
namespace QuoteTest.Scripts.Payments
{
    public enum GoPremiumReasons
    {
        Search,
        ViewPlaylist,
        AddQuoteFromCamera,
        AddQuote,
        AddQuoteFromGallery,
        CreatePlaylist,
        AddToActive,
        UserProfile,
        AddQuoteToPlaylist,
        LikeQuote,
        AuthorLocked,
        SavePlaylist,
        ArtistsRadio,
        QuoteRadio,
        /// <summary>
        /// Inserting a member above shifts every later value; Content is 14.
        /// </summary>
        Content,
        DailyMixPersonalisation,
        DailyMixPersonalisationNumberOfTags,
        Registration,
        GoPremiumHeader,
        GoPremiumToast
    }
}
