/*
 * Keeps one shared list of live-event wrappers, rebuilt from the login response's active events;
 * HasLiveEvents reports whether any were present.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages;

namespace QuoteTest.Scripts.Models.LiveEvents
{
    public class LiveEventModel
    {
        public static LiveEventModel Instance = new LiveEventModel();

        public List<LiveEventWrapper> LiveEventWrappers { get;  } = new List<LiveEventWrapper>();

        private LiveEventModel()
        {
        }

        public void Initialize(LoginResponse loginResponse)
        {
            // Cleared first so a repeated login replaces the list instead of appending to it.
            LiveEventWrappers.Clear();

            if (loginResponse.activeLiveEvents != null)
            {
                foreach (var msg in loginResponse.activeLiveEvents)
                {
                    LiveEventWrappers.Add(LiveEventWrapper.GetWrapper(msg));
                }
            }
        }
        
        public bool HasLiveEvents => LiveEventWrappers.Count > 0;
    }
}
