/*
 * Turns an event definition message into a read-only wrapper whose image is located on the server
 * by its image id.
 */
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.LiveEvents
{
    public class LiveEventWrapper
    {
        public LiveEventWrapper()
        {
        }

        public long Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string ImageId { get; private set; }

        public long StartTimestammp { get; private set; }

        public long EndTimestamp { get; private set; }

        public long PlaylistId { get; private set; }
        
        /// <summary>
        /// Joins the server address, the events image path and ImageId with no file extension
        /// added; the string converts implicitly to an ImageSource.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                return RestService.ServerAddress + "/resources/images/events/" + ImageId;
            }
        }

        /// <summary>
        /// Returns null for a null definition; otherwise copies each field once, since all setters
        /// are private.
        /// </summary>
        public static LiveEventWrapper GetWrapper(EventDefiniton eventDefinition)
        {
            if (eventDefinition == null)
            {
                return null;
            }

            return new LiveEventWrapper
            {
                Id = eventDefinition.id,
                Name = eventDefinition.name,
                Description = eventDefinition.description,
                ImageId = eventDefinition.imageId,
                StartTimestammp = eventDefinition.startTimestamp,
                EndTimestamp = eventDefinition.endTimestamp,
                PlaylistId = eventDefinition.playlistId
            };
        }
    }
}
