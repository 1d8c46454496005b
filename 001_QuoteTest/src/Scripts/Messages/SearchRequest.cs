/*
 * Search exchange: a query string goes out, and the reply splits results into playlists, authors,
 * books and quotes. Authors and books are also typed as Playlist.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Playlists;

namespace QuoteTest.Scripts.Messages
{
    public class SearchRequest
    {
        public static string Url => "/search";
        public string searchQuery;
    }

    public class SearchResposne
    {
        public List<Playlist> playlists;
        public List<Playlist> authors;
        public List<Playlist> books;
        public List<Quote> quotes;
    }
}
