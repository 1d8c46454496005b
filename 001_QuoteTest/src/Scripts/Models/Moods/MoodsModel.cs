/*
 * Holds the user's mood entries in a shared list kept ascending by creation time, and syncs
 * creates, edits and deletes with the main server while raising EntriesUpdated or MoodUpdated for
 * listeners. InitializeWithLoginResponse resets it on login: it drops all listeners, clears the
 * cached averages and reloads the entries. The read methods derive a period history, per-weekday
 * average chart entries and the current week's averages from that list, with the all-time averages
 * cached in avgEntries. It also decides whether the daily mood check-in is offered, using a skip
 * time stored in user preferences.
 */
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Moods;
using QuoteTest.Scripts.Models.Discipline;
using System;
using System.Collections.Generic;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using DisciplineHistoryWrapper = QuoteTest.Scripts.Models.Discipline.DisciplineDefinition.DisciplineHistoryWrapper;

namespace QuoteTest.Scripts.Models.Moods
{
    public class MoodsModel
    {
        private const string MoodCheckInCloseKey = "MoodCheckInClose";

        public static readonly MoodsModel Instance = new MoodsModel();

        public List<MoodEntryWrapper> MoodEntries { get; } = new List<MoodEntryWrapper>();
        
        /// <summary>
        /// Cache for GetAverageEntries; null until first computed and cleared on login.
        /// </summary>
        private List<ChartEntry> avgEntries;

        public Action EntriesUpdated;
        public Action MoodUpdated;

        private MoodsModel()
        {
        }

        /// <summary>
        /// Returns null unless the habit tutorial step is completed, a mood principle exists and
        /// the check-in was not skipped today; then it gives the first mood habit still open today,
        /// or the first mood habit at all when canBeCompleted is true.
        /// </summary>
        public HabitWrapper GetMoodHabitForChecking(bool canBeCompleted)
        {
            if (!TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit))
            {
                return null;
            }
            
            PrincipleWrapper principleWrapper = PrinciplesModel.Instance.MoodPrincipleWrapper;
            if (principleWrapper == null)
            {
                return null;
            }

            // SkippedCheckIn stores the skip time; comparing its day with today's midnight hides
            // the check-in for the rest of that day only.
            if (UserPlayerPrefs.HasKey(MoodCheckInCloseKey))
            {
                long lastTimeClosed = UserPlayerPrefs.GetLong(MoodCheckInCloseKey);
                var todayMidnight = TimeUtil.GetTodayMidnight();
                var date = TimeUtil.GetDateZeroTime(TimeUtil.UnixTimeStampToDateTime(lastTimeClosed));
                if (todayMidnight == date)
                {
                    return null;
                }
            }
            
            foreach (var habitWrapper in principleWrapper.Habits)
            {
                if (habitWrapper.IsMoodHabit && (!habitWrapper.IsCompletedForToday() || canBeCompleted))
                {
                    return habitWrapper;
                }
            }

            return null;
        }

        public async System.Threading.Tasks.Task CreateMoodEntry(MoodEntryMsg moodEntryMsg)
        {
            var request = new CreateMoodEntryRequest
            {
                moodEntryMsg = moodEntryMsg
            };

            var response = await RestService.Instance.SendRequestToMainServer<CreateMoodEntryResponse>(CreateMoodEntryRequest.Url, request);
            // A null response or a missing entry leaves the local list untouched and raises no
            // event.
            if (response?.moodEntryMsg != null)
            {
                var moodEntryWrapper = MoodEntryWrapper.GetWrapper(response.moodEntryMsg);
                MoodEntries.Add(moodEntryWrapper);
                // Re-sorting keeps the ascending order that GetCurrentWeekAvgEntries relies on
                // when it walks back from the end.
                MoodEntries.Sort(MoodEntryWrapper.CompareMoodEntries);
                
                EntriesUpdated?.Invoke();
            }
        }

        public void UpdateMoodEntry(MoodEntryWrapper moodEntryWrapper, MoodEntryMsg moodEntryMsg)
        {
            var request = new UpdateMoodEntryRequest
            {
                moodEntryMsg = moodEntryMsg
            };

            var response = RestService.Instance.SendRequestToMainServer<UpdateMoodEntryResponse>(UpdateMoodEntryRequest.Url, request);
            // The wrapper takes its values from the message passed in, not from a server reply,
            // and listeners hear of it through MoodUpdated rather than EntriesUpdated.
            moodEntryWrapper?.Update(moodEntryMsg);
            MoodUpdated?.Invoke();
        }

        public int NumberOfEntriesForDate(DateTime dateTime)
        {
            // Both sides are reduced to their date, so entries at 08:00 and 21:30 on the same day
            // count together.
            var date = TimeUtil.GetDateZeroTime(dateTime.Date);
            int count = 0;
            for (int i = 0; i < MoodEntries.Count; i++)
            {
                if (TimeUtil.GetDateZeroTime(MoodEntries[i].CreatedTimestamp) == date)
                {
                    count++;
                }
            }

            return count;
        }

        public void DeleteMoodEntry(MoodEntryWrapper moodEntryWrapper)
        {
            var request = new DeleteMoodEntryRequest
            {
                moodEntryId = moodEntryWrapper.Id
            };

            var response =
                RestService.Instance.SendRequestWithoutRetryToMainServer<DeleteMoodEntryResponse>(
                    DeleteMoodEntryRequest.Url, request);

            // Removes every local entry with that Id, so a duplicate id would vanish too.
            MoodEntries.RemoveAll(m => m.Id == moodEntryWrapper.Id);
            EntriesUpdated?.Invoke();
        }

        public void SkippedCheckIn()
        {
            UserPlayerPrefs.AddLong(MoodCheckInCloseKey, TimeUtil.UtcNow());
            AnalyticsTracker.SendEvent("SkippedCheckIn", new Dictionary<string, object>());
        }

        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            // Listeners are dropped on each login, so views must subscribe again after this call.
            EntriesUpdated = null;
            MoodUpdated = null;
            
            MoodEntries.Clear();
            // Clearing the cache makes the next GetAverageEntries recompute from the new entries.
            avgEntries?.Clear();
            
            if (loginResponse?.userMood?.entries != null)
            {
                MoodEntries.AddRange(
                    loginResponse.userMood.entries.ConvertAll(MoodEntryWrapper.GetWrapper));
            }
            
            MoodEntries.Sort(MoodEntryWrapper.CompareMoodEntries);
        }

        public List<DisciplineHistoryWrapper> GetMoodHistory(DisciplinePeriod disciplinePeriod)
        {
            // Entries created before the period's start, as given by GetPeriodOffset from today's
            // midnight, are left out.
            var offset = DisciplineModel.GetPeriodOffset(TimeUtil.GetTodayMidnight(), disciplinePeriod);

            var list = new List<DisciplineHistoryWrapper>();

            for (var i = 0; i < MoodEntries.Count - 1; i++)
            {
                var moodEntry = MoodEntries[i];

                if (moodEntry.CreatedTimestamp < offset)
                {
                    continue;
                }

                list.Add(new DisciplineHistoryWrapper(moodEntry.MoodRank, moodEntry.CreatedTimestamp));
            }

            return list;
        }

        private List<ChartEntry> CalculateEntries(List<MoodEntryWrapper> moodEntryWrappers)
        {
            var entries = new List<ChartEntry>();
            
            // All seven days are seeded with zero so the += below never hits a missing key.
            var sortedMoodsByWeekday = new Dictionary<DayOfWeek, int>();
            var sortedMoodsByWeekdayCount = new Dictionary<DayOfWeek, int>();
            var daysOfWeek = Enum.GetValues(typeof(DayOfWeek));
            foreach (var dayOfWeek in daysOfWeek)
            {
                sortedMoodsByWeekday.AddOrOverwrite((DayOfWeek) dayOfWeek, 0);
                sortedMoodsByWeekdayCount.AddOrOverwrite((DayOfWeek) dayOfWeek, 0);
            }

            foreach (var moodEntry in moodEntryWrappers)
            {
                var day = moodEntry.CreatedTimestamp.DayOfWeek;
                sortedMoodsByWeekday[day] += moodEntry.MoodRank;
                sortedMoodsByWeekdayCount[day] += 1;
            }
           
            // Start with Monday
            for (var i = 1; i < 8; i++)
            {
                // DayOfWeek numbers Sunday as 0, so i from 1 to 7 gives Monday through Saturday
                // and then 7 % 7 = 0 puts Sunday last.
                var day = (DayOfWeek) (i % 7);
                var chartEntry = new ChartEntry();

                var count = sortedMoodsByWeekdayCount[day];
                if (count > 0)
                {
                    // Mean rank for the day, e.g. Monday entries ranked 3 and 4 give 7 / 2 = 3.5;
                    // days without entries are flagged Ignore instead.
                    chartEntry.Value = (double) sortedMoodsByWeekday[day] / count;
                }
                else
                {
                    chartEntry.Ignore = true;
                }

                // First letter of the English day name, so Tuesday and Thursday both read T.
                chartEntry.LabelText = day.ToString().Substring(0, 1).ToUpperInvariant();
                entries.Add(chartEntry);
            }

            return entries;
        }

        public List<ChartEntry> GetAverageEntries()
        {
            // CalculateEntries always returns seven items, so once filled the cache is reused
            // until InitializeWithLoginResponse clears it.
            if (avgEntries.IsNullOrEmpty())
            {
                avgEntries = CalculateEntries(MoodEntries);
            }

            return avgEntries;
        }

        public List<ChartEntry> GetCurrentWeekAvgEntries()
        {
            var entries = new List<MoodEntryWrapper>();
            var today = TimeUtil.GetTodayMidnight();

            var count = MoodEntries.Count;
            // Walks back from the newest entry and stops at the first one outside today's week;
            // this relies on MoodEntries being sorted ascending.
            for (var i = count - 1; i >= 0; i--)
            {
                var entry = MoodEntries[i];
                var entryZeroDate = TimeUtil.GetDateZeroTime(entry.CreatedTimestamp);
                if (!TimeUtil.DatesAreInTheSameWeek(today, entryZeroDate))
                {
                    break;
                }

                entries.Add(entry);
            }

            return CalculateEntries(entries);
        }
    }
}
