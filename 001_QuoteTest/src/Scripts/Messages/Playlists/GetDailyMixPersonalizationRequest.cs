/*
 * Request with no fields; only its Url selects fetching the daily mix personalization settings.
 */
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using Newtonsoft.Json;

namespace QuoteTest.Scripts.Messages.Playlists
{
    public class GetDailyMixPersonalizationRequest
    {
        public static string Url { get { return "/daily_mix/personalization"; } }
    }
}
