/*
 * Turns core values into sorted name lists, chart entries and playlists, reading the core value
 * graph data and life chart settings from the AppMechanics singleton. For chart data, each master
 * core value gets one entry that starts at the minimum value. Each principle whose core value maps
 * to a master value then adds a fixed step to that master's entry, and unmapped values are
 * reported as errors and skipped. A core value counts as valid when it maps to a master value, and
 * playlists come from an async request to the main server.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Microsoft.AppCenter.Crashes;

namespace QuoteTest.Scripts.Models.Principles
{
    public class CoreValueUtils
    {
        public static List<string> GetAllCoreValuesSorted()
        {
            List<string> coreValues =
                AppMechanics.Instance.coreValueGraphData.GetAllCoreValues();
            // The sort uses the default string comparer, which is culture-sensitive.
            coreValues.Sort();
            return coreValues;
        }

        public static List<ChartEntry> GenerateEntryForLifePrinciples(PrincipleListWrapper principleListWrapper)
        {
            return GenerateEntryForPrinciples(principleListWrapper.Principles);
        }
        
        public static List<ChartEntry> GenerateEntryForPrinciples(IList<PrincipleWrapper> principles)
        {
            List<ChartEntry> result = new List<ChartEntry>();
            CoreValueGraphData coreValueGraphData = AppMechanics.Instance.coreValueGraphData;
            // Each value in this map is the same ChartEntry object held in result, so adding to it
            // through the map changes the returned list while keeping the master value order.
            Dictionary<string, ChartEntry> chartEntryMap = new Dictionary<string, ChartEntry>(); // Hash map
            List<string> masterCoreValues = coreValueGraphData.GetAllMasterValueNames();
            for (int i = 0; i < masterCoreValues.Count; i++)
            {
                string coreValue = masterCoreValues[i];
                ChartEntry coreValueEntry = new ChartEntry();
                coreValueEntry.LabelText = coreValue;
                coreValueEntry.Value = AppMechanics.Instance.lifeChartSettings.principleMinValue;
                result.Add(coreValueEntry);
                chartEntryMap.AddOrOverwrite(coreValue, coreValueEntry);
            }
            
            // Lump With Master Core Values
            for (int i = 0; i < principles.Count; i++)
            {
                PrincipleWrapper principle = principles[i];
                string value = coreValueGraphData.GetMasterValue(principle.CoreValue);
                if (value != null)
                {
                    // For example, with principleMinValue 1 and principleValue 2, a master value
                    // with three mapped principles ends at 1 + 3 * 2 = 7.
                    chartEntryMap[value].Value += AppMechanics.Instance.lifeChartSettings.principleValue;
                }
                else
                {
                    AnalyticsTracker.TrackError(new System.Exception("Can not find master core value for value = " + principle.CoreValue), null);
                }
            }

            return result;
        }

        public static bool IsValid(string coreValue)
        {
            return AppMechanics.Instance.coreValueGraphData.GetMasterValue(coreValue) != null;
        }

        /// <summary>
        /// The request carries only the main core value.
        /// </summary>
        public static async Task<PlaylistWrapper> GetPlaylistForCoreValue(string coreValue)
        {
            GetRecommendedCoreValueQuotesRequest request = new GetRecommendedCoreValueQuotesRequest();
            request.mainCoreValue = coreValue;
            GetRecommendedCoreValueQuotesResponse response =
                await RestService.Instance.SendRequestToMainServer<GetRecommendedCoreValueQuotesResponse>(
                    GetRecommendedCoreValueQuotesRequest.Url, request);

            // Returns null when the server gives no response or no playlist, so callers must
            // handle a null wrapper.
            if (response != null && response.playlist != null)
            {
                return PlaylistWrapper.GetWrapper(response.playlist);
            }

            return null;
        }
    }
}
