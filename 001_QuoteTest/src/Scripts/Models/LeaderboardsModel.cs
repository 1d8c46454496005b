/*
 * Fetches leaderboards from the main server on demand, one request per call with nothing cached.
 * Each method returns the reply's user list, or null when the reply is null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using static QuoteTest.Scripts.Messages.LeaderboardsDefinition;

namespace QuoteTest.Scripts.Models
{
    public class LeaderboardsModel
    {
        public static LeaderboardsModel Instance = new LeaderboardsModel();

        /// <summary>
        /// With no access modifier the constructor is private, so Instance is the only object of
        /// this class.
        /// </summary>
        LeaderboardsModel()
        {

        }

        public async Task<List<AccountInfo>> FetchExperienceLeaderboards()
        {
            GetExperienceLeaderboardRequest request = new GetExperienceLeaderboardRequest();
            GetExperienceLeaderboardResponse response =
                await RestService.Instance.SendRequestToMainServer<GetExperienceLeaderboardResponse>(GetExperienceLeaderboardRequest.Url, request);

            return response?.users;
        }

        public async Task<List<AccountInfo>> FetchCommunityScoreLeaderboards()
        {
            GetCommunityLeaderboardRequest request = new GetCommunityLeaderboardRequest();
            GetCommunityLeaderboardResponse response =
                await RestService.Instance.SendRequestToMainServer<GetCommunityLeaderboardResponse>(GetCommunityLeaderboardRequest.Url, request);

            return response?.users;
        }
    }
}
