/*
 * Messages for mood tracking. MoodMsg pairs a principle with its entries, and each MoodEntryMsg
 * records a rank, chosen activity and feeling strings, a free-text comment and two time fields.
 * Create and update requests each send one whole entry, while delete sends only the entry id.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Principles;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;

namespace QuoteTest.Scripts.Messages.Moods
{
    public class MoodMsg
    {
        public PrincipleMsg userPrinciple;
        public List<MoodEntryMsg> entries;
    }
    
    public class MoodEntryMsg
    {
        public long id;
        public int moodRank;
        public List<string> activityValues;
        public List<string> feelingsValues;
        public string openEndComment;
        public long entryTimestamp;
        /// <summary>
        /// Carries the date as a DateMsg, separate from the numeric entryTimestamp above.
        /// </summary>
        public DateMsg created;
    }
    
    public class CreateMoodEntryRequest
    {
        public static string Url { get { return "/mood/create_entry"; } }
        
        public MoodEntryMsg moodEntryMsg;
    }
    
    public class CreateMoodEntryResponse
    {
        public MoodEntryMsg moodEntryMsg;
    }
    
    public class UpdateMoodEntryRequest
    {
        public static string Url { get { return "/mood/update_entry"; } }
        
        public MoodEntryMsg moodEntryMsg;
    }
    
    public class UpdateMoodEntryResponse
    {
        /// <summary>
        /// Defaults to true, while the delete reply below defaults to false when the field is
        /// absent.
        /// </summary>
        public bool success = true;
    }
    
    public class DeleteMoodEntryRequest
    {
        public static string Url { get { return "/mood/delete_entry"; } }
        
        public long moodEntryId;
    }
    
    public class DeleteMoodEntryResponse
    {
        public bool success;
    }
}
