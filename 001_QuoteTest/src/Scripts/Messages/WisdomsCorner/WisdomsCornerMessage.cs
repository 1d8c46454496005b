/*
 * Bundles the wisdom-corner page: categories, search content and unlocked playlist ids, fetched by
 * a request with no fields. Url is a const, so its value is compiled into every piece of code that
 * reads it.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Playlists;

namespace QuoteTest.Scripts.Messages.WisdomsCorner
{
    public class WisdomsCornerMessage
    {
        public List<CategoryDefinition> categories;
        public SearchPageContent searchPageContent;
        public List<long> unlockedPlaylistIds;
    }


    public class GetWisdomsCornerRequest
    {
        public const string Url = "/wisdomscorner";
    }

    public class GetWisdomsCornerResponse
    {
        public WisdomsCornerMessage wisdomsCorner;
    }
}
