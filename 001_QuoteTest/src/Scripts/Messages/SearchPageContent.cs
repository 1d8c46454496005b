/*
 * Groups the search page's content: lists of book and author playlists and a list of topics. Each
 * list is null until set.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Messages.Topics;

namespace QuoteTest.Scripts.Messages
{
    public class SearchPageContent
    {
        public List<Playlist> books;
        public List<Playlist> authors;
        public List<Topic> topics;
    }
}
