/*
 * Reply describing daily mix personalization: the user's chosen tags, the pool to pick from,
 * whether liked items are included, how many updates remain and when they refresh, and the tag
 * limits for free and premium users.
 */
using System.Collections.Generic;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using Newtonsoft.Json;

namespace QuoteTest.Scripts.Messages.Playlists
{
    public class GetDailyMixPersonalizationResponse
    {
        public List<DailyMixInterestData> myTags;
        public List<DailyMixInterestData> poolOfTags;
        public bool includeLiked;
        public int updatesLeft;
        public long nextUpdateRefreshTime;
        public int maxTagsForFree;
        public int maxTagsForPremium;
    }
    
    public class DailyMixInterestData
    {
        public int type;
        public string name;
    }
}
