/*
 * Collects user-account bodies: gift claim, account securing, username edit, streak recovery and
 * account lookup, along with the daily streak record. AccountInfo has the same data fields as the
 * account lookup reply. It adds a cache of principle wrappers, built lazily from its life
 * principles.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Principles;

namespace QuoteTest.Scripts.Messages
{
    public class ClaimGiftRequest
    {
        public static string Url => "/user/claim_gift";
    }

    public class ClaimGiftResponse
    {
        public FeatureStatus featureStatus;
    }

    public class SecureAccountRequest
    {
        public static string Url => "/user/secure";
        public string email;
        public string password;
    }

    public class SecureAccountResponse
    {
        /// <summary>
        /// An error string and a success flag come back together.
        /// </summary>
        public string error;
        public bool success;
    }

    public class DailyStreak
    {
        public int currentDailyStreak;
        public int maxDailyStreak;
        public int prevDailyStreak;
        public long claimedExperiencePoints;
        public bool canSkipStreak;
        public long lastClaimedTimestamp;
    }

    public class GetAccountInfoRequest
    {
        public static string Url => "/user/get_account";
        public long userId;
    }

    public class GetAccountInfoResponse
    {
        public User userMsg;
        public long communityScore;
        public long quotesAdded;
        public long principlesAdded;
        public UserInterestDefinition.UserInterestMsg userInterestMsg;
        public List<PrincipleMsg> lifePrinciples;
    }

    public class AccountInfo
    {
        public User userMsg;
        public long communityScore;
        public long quotesAdded;
        public long principlesAdded;
        public UserInterestDefinition.UserInterestMsg userInterestMsg;
        public List<PrincipleMsg> lifePrinciples;

        /// <summary>
        /// JsonIgnore keeps this cache out of serialization, so it is never read from or written to
        /// JSON.
        /// </summary>
        [JsonIgnore] private List<PrincipleWrapper> principleWrappers;

        public List<PrincipleWrapper> GetPrinciples()
        {
            // The list is built on the first call only, and later calls return the same list.
            // Changes to lifePrinciples after that call are not picked up. A caller that modifies
            // the returned list changes it for every caller.
            if (principleWrappers == null)
            {
                principleWrappers = new List<PrincipleWrapper>();
                // A null lifePrinciples yields an empty list, which is cached like any other
                // result.
                if (lifePrinciples != null)
                {
                    // Select is lazy, but AddRange enumerates it at once, so GetWrapper runs here
                    // once per principle.
                    principleWrappers.AddRange(lifePrinciples.Select(PrincipleWrapper.GetWrapper));
                }
            }

            return principleWrappers;
        }
    }

    public class EditUsernameRequest
    {
        public static string Url => "/user/edit_username";
        public string newUsername;
    }

    public class EditUsernameResponse
    {
        public bool success;
    }

    public class GetDailyStreakBackRequest
    {
        public static string Url => "/user/daily_streak/get_streak_back";
    }

    public class GetDailyStreakBackResponse
    {
        /// <summary>
        /// Only the new streak value returns, not a full DailyStreak record.
        /// </summary>
        public int newStreak;
    }
}
