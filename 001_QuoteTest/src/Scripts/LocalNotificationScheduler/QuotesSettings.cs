/*
 * Saved state for quote scheduling. Each PlaylistEntry holds one subscribed playlist's QuoteSlots,
 * and each slot keeps a quote with its last-shown and next-scheduled times, both 0 until set.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.LocalNotificationScheduler
{
    public class QuoteSlot
    {
        public long nextTimestamp = 0;
        public long prevTimestamp = 0;
        public Messages.Quote quote;
        
        /// <summary>
        /// Sorts in ascending order, so slots never shown (0) come first.
        /// </summary>
        public static int CompareByPreviousTimestamp(QuoteSlot q1, QuoteSlot q2)
        {
            return q1.prevTimestamp.CompareTo(q2.prevTimestamp);
        }
    }
    
    public class PlaylistEntry
    {
        public long playlistId;
        public List<QuoteSlot> quoteSlots;
    }
    
    public class ReminderSetup
    {
        public List<PlaylistEntry> subscribedPlaylists = new List<PlaylistEntry>();
    }
}
