/*
 * Builds a wrapper from a received CategoryDefinition, casting its numeric type to CategoryType
 * and converting its playlists with PlaylistWrapper.GetWrapper in their order.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages;

namespace QuoteTest.Scripts.Models.Playlists
{
    /// <summary>
    /// Client-side category holding its playlists as wrappers.
    /// </summary>
    public class CategoryDefinitionWrapper
    {
        public string Name { get; private set; }

        public CategoryType Type { get; private set; }

        public List<PlaylistWrapper> Playlists { get; private set; }

        public static CategoryDefinitionWrapper GetWrapper(CategoryDefinition categoryDefinition)
        {
            // The cast keeps a number that matches no CategoryType member as it is.
            return new CategoryDefinitionWrapper
            {
                Name = categoryDefinition.name,
                Type = (CategoryType)categoryDefinition.type,
                Playlists = categoryDefinition.playlists.ConvertAll(PlaylistWrapper.GetWrapper),
            };
        }
    }
}
