/*
 * Groups the request and response shapes for the two leaderboards. Each request carries only its
 * endpoint path as a static property and has no instance data. Each response returns a list of
 * AccountInfo entries, which is null until set.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages
{
    public class LeaderboardsDefinition
    {

        public class GetExperienceLeaderboardRequest
        {
            public static string Url => "/leaderboards/get_experience";
        }

        public class GetExperienceLeaderboardResponse
        {
            public List<AccountInfo> users;
        }

        public class GetCommunityLeaderboardRequest
        {
            public static string Url => "/leaderboards/get_community";
        }

        public class GetCommunityLeaderboardResponse
        {
            public List<AccountInfo> users;
        }
    }
}
