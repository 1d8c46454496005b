/*
 * Builds a topic from its message, turning each playlist into a wrapper and optionally sorting
 * them so unlocked playlists come first.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages.Topics;

namespace QuoteTest.Scripts.Models.Playlists
{
    public class TopicDefinition
    {
        public long Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public List<PlaylistWrapper> Playlists { get; private set; }

        /// <summary>
        /// Returns the raw ImageId string with no server address added.
        /// </summary>
        public String ImageSource
        {
            get
            {
                return ImageId;
            }
        }
        
        public string ImageId { get; private set; }

        public TopicDefinition()
        {
        }
        
        public TopicDefinition(Topic topic, bool sortPlaylistByLocked = false)
            : this()
        {
            Id = topic.id;
            Name = topic.name;
            Description = topic.description;
            this.Playlists = topic.playlists.ConvertAll(PlaylistWrapper.GetWrapper);
            this.ImageId = topic.imageId;
            // List.Sort is not stable, so playlists with the same lock state may change their
            // relative order.
            if (this.Playlists != null & sortPlaylistByLocked)
            {
                this.Playlists.Sort(PlaylistWrapper.compareByLocked);
            }
        }
    }
}
