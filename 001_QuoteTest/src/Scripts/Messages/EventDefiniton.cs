/*
 * Describes a time-bounded event linked to one playlist by id, with display text, an image id, and
 * start and end timestamps.
 */
using Newtonsoft.Json;

namespace QuoteTest.Scripts.Messages
{
    public class EventDefiniton
    {
        public long id;
        public string name;
        public string description;
        public long playlistId;
        public long startTimestamp;
        public long endTimestamp;
        public string imageId;
    }
}
