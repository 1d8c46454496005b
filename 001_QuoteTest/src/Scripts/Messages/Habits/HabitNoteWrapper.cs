/*
 * Turns a HabitNoteMsg into a journal entry that can be serialized with Newtonsoft.Json, edited
 * and sorted. GetWrapper builds one from the message and links it to its owning HabitWrapper.
 * Update applies local edits to the text and the visibility flag. The owner link is left out of
 * JSON, so it has to be set again after loading.
 */
using System;
using Newtonsoft.Json;
using QuoteTest.Scripts.Models.Journal;

namespace QuoteTest.Scripts.Messages.Habits
{
    public class HabitNoteWrapper : IJournalEntry
    {
        /// <summary>
        /// [JsonProperty] lets Newtonsoft set these private setters during deserialization, so
        /// values survive a round trip while staying read-only to other code.
        /// </summary>
        [JsonProperty]
        public long Id { get; private set; }
        [JsonProperty]
        public string Description { get; private set; }
        [JsonProperty]
        public bool IsPublic { get; private set; }
        [JsonProperty]
        public long CreatedTimestamp { get; private set; }
        [JsonProperty]
        public int NumOfComments { get; private set; }
        [JsonProperty]
        public int Votes { get; private set; }
        
        /// <summary>
        /// Excluded from JSON, so a deserialized note has no owner until a caller assigns one.
        /// </summary>
        [JsonIgnore]
        public HabitWrapper MyHabit { get; set; }

        /// <summary>
        /// Newtonsoft uses this public parameterless constructor and then fills the [JsonProperty]
        /// members.
        /// </summary>
        public HabitNoteWrapper()
        {
            
        }

        public HabitNoteWrapper(HabitNoteMsg noteMsg)
        {
            Id = noteMsg.id;
            Description = noteMsg.description;
            CreatedTimestamp = noteMsg.createdTimestamp;
            NumOfComments = noteMsg.numOfComments;
            IsPublic = noteMsg.notePublic;
            Votes = noteMsg.votes;
        }

        /// <summary>
        /// Changes only the text and visibility; id, timestamp, votes and comment count keep their
        /// values.
        /// </summary>
        public void Update(string description, bool isPublic)
        {
            Description = description;
            IsPublic = isPublic;
        }
        
        #region Static Members
        /// <summary>
        /// Preferred way to build a wrapper from a message, because it also sets the owner link
        /// that the message constructor leaves null.
        /// </summary>
        public static HabitNoteWrapper GetWrapper(HabitWrapper owner, HabitNoteMsg noteMsg)
        {
            return new HabitNoteWrapper(noteMsg)
            {
                MyHabit = owner,
            };
        }
        
        /// <summary>
        /// The arguments are swapped, so sorting puts the newest note first: with timestamps 100
        /// and 200, the note at 200 comes first.
        /// </summary>
        public static int CompareByCreationTimestamp(HabitNoteWrapper h1, HabitNoteWrapper h2)
        {
            return h2.CreatedTimestamp.CompareTo(h1.CreatedTimestamp);
        }
        #endregion

        /// <summary>
        /// Converts the stored timestamp with the shared TimeUtil conversion; the unit it expects
        /// is the one TimeUtil assumes.
        /// </summary>
        public DateTime GetTimeCreated()
        {
            return Utilities.TimeUtil.UnixTimeStampToDateTime(CreatedTimestamp);
        }
    }
}
