/*
 * Defines the request and reply for a quote radio: from a quote id and user id, the server returns
 * one playlist plus recommended playlists.
 */
namespace QuoteTest.Scripts.Messages
{
    using System.Collections.Generic;
    using QuoteTest.Scripts.Messages.Playlists;

    public class GetQuoteRadioRequest
    {
        public long quoteId;
        public long userId;
        public static string Url = "/quote/get_radio";
    }

    public class GetQuoteRadioResponse
    {
        public Playlist playlist;
        public List<Playlist> recommendedPlaylists;
    }
}
