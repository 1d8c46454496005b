/*
 * Tracks inbox state: the newest message timestamp comes from the login response, while the time
 * the inbox was last viewed is stored per user in UserPlayerPrefs under a fixed key. Fetch sends a
 * request on each call and returns the server's messages, or null when the reply is missing.
 */
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using static QuoteTest.Scripts.Messages.InboxDefinition;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models
{
    public class InboxModel
    {
        private const string InboxNotificationKey = "InboxNotificationKey";

        public event EventHandler OnUpdatedLastTimeViewed;

        public static InboxModel Instance = new InboxModel();

        public long LastMessageTimestamp { get; private set; }

        private InboxModel() { }

        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            // Clearing the event drops handlers from an earlier session, so listeners must
            // subscribe again after login.
            OnUpdatedLastTimeViewed = null;
            LastMessageTimestamp = loginResponse.lastInboxMessageTimestamp;
        }

        public long LastTimeViewedInbox
        {
            get { return UserPlayerPrefs.GetLong(InboxNotificationKey); }
        }

        public void UpdateLastTimeViewedInbox()
        {
            // Stores the current UTC time from TimeUtil and then notifies listeners.
            UserPlayerPrefs.AddLong(InboxNotificationKey, TimeUtil.UtcNow());
            OnUpdatedLastTimeViewed?.Invoke(this, EventArgs.Empty);
        }

        public async Task<List<InboxMsg>> Fetch()
        {
            GetInboxMessagesRequest request = new GetInboxMessagesRequest();
            GetInboxMessagesResponse response =
                await RestService.Instance.SendRequestToMainServer<GetInboxMessagesResponse>(GetInboxMessagesRequest.Url, request);

            if (response != null)
            {
                return response.messages;
            }

            return null;
        }
    }
}
