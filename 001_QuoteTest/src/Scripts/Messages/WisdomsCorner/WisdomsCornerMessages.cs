/*
 * Defines the three wisdom-corner calls, each request carrying only its path. Recommendations
 * return categories, unlocked ids and the next refresh time. Search content returns a
 * SearchPageContent. The active-playlist call returns recommended and previously active playlists.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Playlists;

namespace QuoteTest.Scripts.Messages.WisdomsCorner
{
    public class GetWisdomCornerRecommendationsRequest
    {
        public const string Url = "/wisdomcorner/recommendations";
    }

    public class GetWisdomCornerRecommendationsResponse
    {
        public List<CategoryDefinition> categoryDefinitions;
        public List<long> unlockedPlaylistIds;
        /// <summary>
        /// Timestamp as a long, the same shape as unlockContentNextRefreshTimestamp on the login
        /// reply.
        /// </summary>
        public long unlockedContentNextRefreshTimestamp;
    }

    public class GetWisdomCornerSearchContentRequest
    {
        public const string Url = "/wisdomcorner/search_content";
    }

    public class GetWisdomCornerSearchContentResponse
    {
        public SearchPageContent searchPageContent;
    }

    public class GetRecommendedPlaylistForActiveRequest
    {
        public static string Url => "/wisdomconrner/get_recommended_for_active";
    }

    public class GetRecommendedPlaylistForActiveResponse
    {
        public List<Playlist> playlists;
        public List<Playlist> previouslyActive;
    }
}
