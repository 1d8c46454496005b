/*
 * A topic with its name, description, image id and the playlists grouped under it.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Playlists;

namespace QuoteTest.Scripts.Messages.Topics
{
    public class Topic
    {
        public long id;
        public string name;
        public string description;
        public List<Playlist> playlists;
        public string imageId;
    }
}
