/*
 * Defines the core-value quote recommendation exchange, which returns one playlist for a main core
 * value. Also defines the hall-of-fame request, which sends no fields.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Messages.Principles
{
    public class GetRecommendedCoreValueQuotesRequest
    {
        public static string Url => "/core_value/recommended_quotes";
        public string mainCoreValue;
    }

    public class GetRecommendedCoreValueQuotesResponse
    {
        public QuoteTest.Scripts.Messages.Playlists.Playlist playlist;
    }

    public class GetHallOfFameRequest
    {
        public static string Url => "/hall_of_fame/lists";
    }
}
