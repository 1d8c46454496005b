/*
 * Mood check-in configuration: question texts, mood infos, and feeling and activity entries whose
 * emoji is stored as a hexadecimal code point.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class MoodsSettings
    {
        public List<FeelingActivityData> FeelingsEntries;
        public List<FeelingActivityData> ActivitiesEntries;
        public List<MoodInfo> MoodInfos;
        public string MoodRankQuestion;
        public string ActivityQuestion;
        public string FeelingQuestion;
        public string OpenEndCommentQuestion;
        public int DaysSinceCreationForFullMood;
        public int MinMoodStreakForRegularCheckInType;
        
        /// <summary>
        /// First MoodInfo with the given icon, or null when none matches.
        /// </summary>
        public MoodInfo GetByMoodIconId(MoodIcon moodIcon)
        {
            return MoodInfos.Find(m => m.MoodIcon == moodIcon);
        }
    }

    public class MoodInfo
    {
        public MoodIcon MoodIcon;
        public string Name;
        public string Icon;
        public string Image;
    }
    
    public class FeelingActivityData
    {
        public string Emoji;
        public string Name;
        public string Image;

        /// <summary>
        /// Parses Emoji as hex and builds the character, so "1F600" becomes code point 128512, a
        /// two-char UTF-16 string. Invalid hex or an out-of-range code point throws; the error is
        /// tracked and null is returned.
        /// </summary>
        public string GetEmojiCode()
        {
            try
            {
                return Char.ConvertFromUtf32(Convert.ToInt32(Emoji, 16));
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }

            return null;
        }
    }
}
