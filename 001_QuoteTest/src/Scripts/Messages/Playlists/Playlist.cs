/*
 * Describes one playlist as sent and received: identity, metadata and display fields, plus
 * optionally its quotes. The quotes field has no initializer, so it is null until filled.
 * numOfQuotes is stored separately from that list.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.Playlists
{
    public class Playlist
    {
        public long id;
        public long refreshTimestamp;
        public List<Quote> quotes;
        public string name;
        public string description;
        public string author;
        public PlaylistType type;
        public string openLibraryId;
        public int numOfQuotes;
        public string imageId;
        public string shortDescription;
        public string wikiLink;
        public bool enabledAuthorRadio;
        public long lastTimeUpdated;
    }
}
