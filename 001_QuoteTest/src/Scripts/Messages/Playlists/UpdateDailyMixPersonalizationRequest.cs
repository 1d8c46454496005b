/*
 * Request sending the new tag set and the liked-items flag for the daily mix, with
 * shouldRemainUpdates and shouldRemove defaulting to 0 and false; the reply returns the daily mix
 * Playlist.
 */
using System.Collections.Generic;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using Newtonsoft.Json;

namespace QuoteTest.Scripts.Messages.Playlists
{
    public class UpdateDailyMixPersonalizationRequest
    {
        public static string Url { get { return "/daily_mix/update_personalization"; } }
        
        public bool includeLiked;
        public List<DailyMixInterestData> newTags;
        public int shouldRemainUpdates = 0;
        public bool shouldRemove = false;
    }

    public class UpdateDailyMixPersonalizationResponse
    {
        public Playlist dailyMix;
    }
}
