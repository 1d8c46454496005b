/*
 * Describes one category of playlists: its id, numeric type, display name, its playlists and a
 * refresh timestamp.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QuoteTest.Scripts.Messages.Playlists;

namespace QuoteTest.Scripts.Messages
{
    public class CategoryDefinition
    {
        public long id;
        public int type;
        public string name;
        public List<Playlist> playlists;
        public long refreshTimestamp;
    }
}
