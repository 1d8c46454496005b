/*
 * Caches per-core-value daily stats in memory for the session. FetchHistory loads a period's
 * history from the server once and files each entry into a CoreValueStatCollection keyed by core
 * value. UpdatedHabitScore raises the habit count locally as habits are completed, and GetPeriod
 * reads entries back day by day. InitializeWithLoginResponse runs at login: it empties all three
 * caches and, for premium users, starts the monthly fetch. The fetched and in-flight period sets
 * together keep requests to one per period.
 */
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuoteTest.Scripts.Models
{
    public class StatsModel
    {
        public static StatsModel Instance = new StatsModel();
        
        private StatsModel()
        {
            
        }

        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            _fetchedPeriods.Clear();
            _coreValues.Clear();
            _fetching.Clear();
            
            if (UserModel.Instance.FeatureStatus.premium)
            {
                // The task is discarded, so a failure in this fetch is not observed here.
                _ = FetchHistory(DisciplinePeriod.Month);
            }
        }

        /// <summary>
        /// Periods whose fetch has finished; a period stays here until the next login, so later
        /// calls return at once.
        /// </summary>
        private HashSet<DisciplinePeriod> _fetchedPeriods = new HashSet<DisciplinePeriod>();
        private Dictionary<string, CoreValueStatCollection> _coreValues = new Dictionary<string, CoreValueStatCollection>();
        /// <summary>
        /// Periods with a request in flight; a second caller for the same period waits instead of
        /// sending a duplicate request.
        /// </summary>
        private HashSet<DisciplinePeriod> _fetching = new HashSet<DisciplinePeriod>();

        /// <summary>
        /// Walks day by day from 'from' up to and including 'start', collecting each core value's
        /// entry for that day and skipping days or values with none. For example, three days and
        /// two core values with full data give six entries, ordered by day.
        /// </summary>
        public List<CoreValueStatWrapper> GetPeriod(DateTime from, DateTime start)
        {
            DateTime date = from;

            List<CoreValueStatWrapper> result = new List<CoreValueStatWrapper>();

            while (date <= start)
            {
                foreach (KeyValuePair<string, CoreValueStatCollection> kvp in _coreValues)
                {
                    CoreValueStatWrapper stat = kvp.Value.Get(date);
                    if (stat != null)
                    {
                        result.Add(stat);
                    }
                }
                
                date = date.AddDays(1);
            }

            return result;
        }
        
        /// <summary>
        /// Only core values already loaded by a fetch are updated; a habit with no principle, or
        /// whose master core value has no collection, is ignored.
        /// </summary>
        public void UpdatedHabitScore(HabitWrapper habitWrapper, DateTime dateTime)
        {
            if (habitWrapper.MyPrinciple == null)
            {
                return;
            }

            string masterCoreValue = habitWrapper.MyPrinciple.MasterCoreValue;

            CoreValueStatCollection stats = _coreValues.GetValue(masterCoreValue);

            if (stats == null)
            {
                return;
            }

            CoreValueStatWrapper stat = stats.Get(dateTime);
            // No entry yet for that day: a blank stat with zero counts is stored so the increment
            // below lands on it.
            if (stat == null)
            {
                stat = new CoreValueStatWrapper(new CoreValueStatMsg
                {
                    coreValue = masterCoreValue,
                    dateSnapshot = DateMsg.FromDate(habitWrapper.CurrentDate)
                });
                stats.Add(stat);
            }
            
            stat.IncrementHabitCompleted();
        }

        public async Task FetchHistory(DisciplinePeriod disciplinePeriod)
        {
            if (_fetchedPeriods.Contains(disciplinePeriod))
            {
                return;
            }
            
            if (_fetching.Contains(disciplinePeriod))
            {
                // Polls on the main thread until the first caller marks the period fetched, then
                // returns without touching the caches.
                await TaskUtil.WaitUntilTrueOnMainThread(() => _fetchedPeriods.Contains(disciplinePeriod));
                return;
            }
            
            _fetching.Add(disciplinePeriod);

            DateTime today = TimeUtil.GetTodayMidnight();

            DateTime start = DisciplineModel.GetPeriodOffset(today, disciplinePeriod);
            
            GetStatHistoryRequest request = new GetStatHistoryRequest
            {
                startDate = DateMsg.FromDate(start),
                endDate = DateMsg.FromDate(today)
            };

            GetStatHistoryResponse response =
                await RestService.Instance.SendRequestToMainServer<GetStatHistoryResponse>(GetStatHistoryRequest.Url,
                                                                                           request);

            // A null response or an empty history still falls through to marking the period
            // fetched, so it is not retried this session.
            if (response != null && !response.history.IsNullOrEmpty())
            {
                foreach (CoreValueStatMsg statMsg in response.history)
                {
                    CoreValueStatWrapper stat = new CoreValueStatWrapper(statMsg);

                    // Collections are created lazily per core value, and entries from overlapping
                    // periods go into the same collection.
                    if (!_coreValues.TryGetValue(stat.CoreValue, out CoreValueStatCollection statCollection))
                    {
                        statCollection = new CoreValueStatCollection();
                        _coreValues.AddOrOverwrite(stat.CoreValue, statCollection);
                    }

                    statCollection.Add(stat);
                }
            }

            _fetchedPeriods.Add(disciplinePeriod);
            _fetching.Remove(disciplinePeriod);
        }
    }
}
