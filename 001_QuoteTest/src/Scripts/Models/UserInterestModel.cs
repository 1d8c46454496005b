/*
 * Holds the user's current interest scores and turns them into life-chart entries. Login sets
 * CurrentInterests and clears listeners and per-source flags. UpdateState swaps in a server
 * response and raises OnUpdated with the previous, current and diff messages, flagging whether
 * this is the first change from that source in the session. The chart builders add each interest's
 * score to the principle entry with the same label, then rescale the entries by rank: the top one
 * to 10, the last to 2 and the rest to between 2 and 9.
 */
using System;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Scripts.Messages;
using static QuoteTest.Scripts.Messages.UserInterestDefinition;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Math = System.Math;

namespace QuoteTest.Scripts.Models
{
    public class UserInterestModel
    {
        public static readonly UserInterestModel Instance = new UserInterestModel();

        public UserInterestMsg CurrentInterests { get; set; }

        public event EventHandler<UserInterestChangedArgs> OnUpdated;
        
        private UserInterestModel()
        {
            
        }

        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            sourceUpdatedInSession.Clear();
            OnUpdated = null;
            
            CurrentInterests = loginResponse.userInterestMsg;
        }

        /// <summary>
        /// Matches on the exact label string; returns null when there is no interest list or no
        /// match.
        /// </summary>
        private static OneInterestData FindByMasterCoreValue(UserInterestMsg userInterest, string masterCoreValue)
        {
            if (userInterest == null || userInterest.interests.IsNullOrEmpty())
            {
                return null;
            }

            return userInterest.interests.Find(i => i.masterCoreValue == masterCoreValue);
        }

        /// <summary>
        /// Only whether a key is present is read; the stored value is always true.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<InterestUpdateSource, bool> sourceUpdatedInSession =
            new System.Collections.Generic.Dictionary<InterestUpdateSource, bool>();

        public void UpdateState(InterestUpdateResponse response, InterestUpdateSource updateSource)
        {
            // Responses without a userInterest are ignored entirely.
            if (response?.userInterest != null)
            {
                UserInterestMsg previous = CurrentInterests;
                // CurrentInterests is replaced even when the diff below is empty, but listeners
                // hear only about non-empty diffs.
                CurrentInterests = response.userInterest;

                if (response.diff is {interests: {Count: > 0}})
                {
                    // Read before AddOrOverwrite marks the source below; read after it, it would
                    // always be false.
                    bool isFirstUpdateInSession = !sourceUpdatedInSession.ContainsKey(updateSource);
                    
                    // we only show toast for the first time user is updating the life chart
                    UserInterestChangedArgs args = new UserInterestChangedArgs(previous, CurrentInterests, response.diff, isFirstUpdateInSession);
                    sourceUpdatedInSession.AddOrOverwrite(updateSource, true);
                    
                    OnUpdated?.Invoke(this, args);
                }
            }
        }

        public static System.Collections.Generic.List<ChartEntry> CreateUserInterestChartFromPrinciples(
            UserInterestMsg userInterest, System.Collections.Generic.IList<PrincipleWrapper> principleWrappers)
        {
            System.Collections.Generic.List<ChartEntry> chartEntries =
                PrincipleUtil.GetChartEntriesFromPrinciples(principleWrappers);
            return CreateUserInterestChar(userInterest, chartEntries);
        }

        public System.Collections.Generic.List<ChartEntry> CreateUserInterestChart(
            System.Collections.Generic.IList<ChartEntry> principleEntries)
        {
            return CreateUserInterestChar(CurrentInterests, principleEntries);
        }

        /// <summary>
        /// Builds an interest message with the current labels but default scores, so the chart
        /// reflects principle values alone. Needs Instance.CurrentInterests and its interest list
        /// to be non-null.
        /// </summary>
        public static System.Collections.Generic.List<ChartEntry> ConvertToUserInterestChart(
            System.Collections.Generic.IList<ChartEntry> principlesEntries)
        {
            UserInterestMsg userInterestMsg = new UserInterestMsg();
            userInterestMsg.interests = new System.Collections.Generic.List<OneInterestData>();

            foreach (OneInterestData oneInterestData in Instance.CurrentInterests.interests)
            {
                OneInterestData converted = new OneInterestData();
                converted.masterCoreValue = oneInterestData.masterCoreValue;
                userInterestMsg.interests.Add(converted);
            }

            System.Collections.Generic.List<ChartEntry> result =
                CreateUserInterestChar(userInterestMsg, principlesEntries);

            return result;
        }

        /// <summary>
        /// values and sorted hold the same ChartEntry objects, so rescaling in sorted order changes
        /// the entries returned in input order. Example: raw values 8, 4, 2.5 and 1 become 10, 5, 4
        /// and 2, since 4/8*10 is 5 and 2.5/8*10 is 3.125, rounded up to 4. A single entry gets 10,
        /// two entries get 10 and 2, and empty input gives an empty list.
        /// </summary>
        public static System.Collections.Generic.List<ChartEntry> CreateUserInterestChar(
            UserInterestMsg userInterestMsg, System.Collections.Generic.IList<ChartEntry> principleEntries)
        {
            System.Collections.Generic.List<ChartEntry> values = new System.Collections.Generic.List<ChartEntry>();
            System.Collections.Generic.List<ChartEntry> sorted =
                new System.Collections.Generic.List<ChartEntry>();
            
            for (int i = 0; i < principleEntries.Count; i++)
            {
                ChartEntry oneEntry = principleEntries[i];

                ChartEntry myEntry = new ChartEntry();
                myEntry.LabelText = oneEntry.LabelText;

                myEntry.Color = PrincipleUtil.GetLifeChartEntryColor(myEntry.LabelText);
                myEntry.Value = oneEntry.Value;

                OneInterestData interestData = FindByMasterCoreValue(userInterestMsg, oneEntry.LabelText);

                // Labels with no matching interest keep the principle value unchanged.
                if (interestData != null)
                {
                    myEntry.Value += interestData.score;
                }
                
                values.Add(myEntry);
                sorted.Add(myEntry);
            }

            sorted.Sort(ChartEntry.SortByValueDesc);

            double maxValue = 0;
            for (int i = 0; i < sorted.Count; i++)
            {
                ChartEntry entry = sorted[i];
                if (i == 0)
                {
                    // The top entry's raw value becomes the divisor for the others before it is
                    // set to 10.
                    maxValue = entry.Value;
                    entry.Value = 10;
                }
                else if (i == sorted.Count - 1)
                {
                    entry.Value = CHART_MIN;
                }
                else
                {
                    double raw = entry.Value / maxValue * 10;
                    // Middle ranks are rounded up and clamped to between CHART_MIN and 9, so none
                    // of them reaches the top entry's 10.
                    entry.Value = Math.Max(Math.Min( 9, Math.Ceiling(raw)), CHART_MIN);
                }
            }

            return values;
        }

        // At least 2 or the chart doesn't render correctly
        private const double CHART_MIN = 2.0;
    }

    /// <summary>
    /// Carries one interest change to OnUpdated listeners; ShowToast is true only for the first
    /// change from its source in a session.
    /// </summary>
    public class UserInterestChangedArgs : EventArgs
    {
        public UserInterestMsg Previous { get; }
        public UserInterestMsg Current { get; }
        public UserInterestMsg Diff { get; }
        public bool ShowToast { get; }
        
        public UserInterestChangedArgs(UserInterestMsg previous, UserInterestMsg current, UserInterestMsg diff, bool showToast)
        {
            Previous = previous;
            Current = current;
            Diff = diff;
            ShowToast = showToast;
        }
    }
}
