/*
 * Wraps a mood entry message for the journal: GetWrapper builds it with a converted creation time,
 * Update overwrites the editable fields, and ToMsg turns it back into a message for the server.
 * Blank activity and feeling strings are stripped each time data comes in. Entries order by
 * creation time through CompareMoodEntries, and deletion is allowed only while MoodsModel holds
 * another entry on the same day.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages.Moods;
using QuoteTest.Scripts.Models.Journal;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models.Moods
{
    public class MoodEntryWrapper : IJournalEntry
    {
        public long Id { get; private set; }

        public int MoodRank { get; private set; }

        public List<string> ActivityValues { get; private set; }

        public List<string> FeelingsValue { get; private set; }

        public string OpenEndComment { get; private set; }

        public DateTime CreatedTimestamp { get; private set; }

        public bool CanEdit => true;
        
        /// <summary>
        /// Counts entries in MoodsModel on this entry's calendar day; a day's only entry gives 1,
        /// which is not above 1, so it cannot be deleted.
        /// </summary>
        public bool CanDelete => MoodsModel.Instance.NumberOfEntriesForDate(CreatedTimestamp) > 1;

        public DateTime GetTimeCreated()
        {
            return CreatedTimestamp;
        }

        public static MoodEntryWrapper GetWrapper(MoodEntryMsg moodEntryMsg)
        {
            var moodEntryWrapper = new MoodEntryWrapper
            {
                Id = moodEntryMsg.id,
                MoodRank = moodEntryMsg.moodRank,
                ActivityValues = moodEntryMsg.activityValues,
                FeelingsValue = moodEntryMsg.feelingsValues,
                OpenEndComment = moodEntryMsg.openEndComment,
                CreatedTimestamp = TimeUtil.UnixTimeStampToDateTime(moodEntryMsg.entryTimestamp)
            };
            
            // The wrapper holds the message's own list objects, so RemoveAll also strips the
            // blanks from the message's lists; a null list stays null.
            moodEntryWrapper.ActivityValues?.RemoveAll(string.IsNullOrEmpty);
            moodEntryWrapper.FeelingsValue?.RemoveAll(string.IsNullOrEmpty);

            return moodEntryWrapper;
        }
        
        public void Update(MoodEntryMsg moodEntryMsg)
        {
            // Id and CreatedTimestamp keep their values; only the editable fields change.
            MoodRank = moodEntryMsg.moodRank;
            ActivityValues = moodEntryMsg.activityValues;
            FeelingsValue = moodEntryMsg.feelingsValues;
            OpenEndComment = moodEntryMsg.openEndComment;
            
            ActivityValues?.RemoveAll(string.IsNullOrEmpty);
            FeelingsValue?.RemoveAll(string.IsNullOrEmpty);
        }

        /// <summary>
        /// CreatedTimestamp is not placed on the message; only id, rank, lists and comment are
        /// sent.
        /// </summary>
        public MoodEntryMsg ToMsg()
        {
            return new MoodEntryMsg
            {
                id = Id,
                activityValues = ActivityValues,
                feelingsValues = FeelingsValue,
                moodRank = MoodRank,
                openEndComment = OpenEndComment
            };
        }

        public static int CompareMoodEntries(MoodEntryWrapper m1, MoodEntryWrapper m2)
        {
            return m1.CreatedTimestamp.CompareTo(m2.CreatedTimestamp);
        }

        /// <summary>
        /// Joins names as "a, b, " and then removes the last comma, leaving a trailing space, e.g.
        /// ["Run","Read"] gives "Run, Read ". An empty list gives an empty string.
        /// </summary>
        public static string ConvertListOfActivities(List<string> activities)
        {
            var sb = new StringBuilder();
            foreach (string s in activities)
            {
                sb.Append(s);
                sb.Append(", ");
            }

            if (sb.Length >= 2)
                sb.Replace(",", "", sb.Length - 2, 1);
            return sb.ToString();
        }
    }
}
