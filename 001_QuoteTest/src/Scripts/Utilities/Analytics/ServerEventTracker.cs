/*
 * Sends analytics events to Amplitude, stamping each one with the login time, the event time, the
 * build number and the user id's parity. Until SetUserId supplies a positive id, events are queued
 * in memory instead of tracked. SetUserId then creates a per-user Amplitude client, starts a
 * session and flushes the queue. Nothing is sent or queued when SettingsModel.PRODUCTION is false.
 */
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Analytics.Amplitude;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace QuoteTest.Scripts.Utilities.Analytics
{
    public static class ServerEventTracker
    {
        /// <summary>
        /// Starts as the negated current time, so before SetUserId it is non-positive for any
        /// non-negative timestamp and SendEvent queues events. The parity it yields is then 0 or
        /// -1, for example -7 % 2 is -1.
        /// </summary>
        public static long trackingUserId = -TimeUtil.UtcNow();
        private static long _loginTimestamp = 0;
        private static string trackingUniqueId;
        private const string UniqueTrackingUserId = "unique_tracking_user_id";

        // --------------------------
        //        Amplitude
        // --------------------------

        private static AmplitudeClient _amplitudeClient;

        public static void Initialize()
        {
            AmplitudeClient.Initialize("YOUR_AMPLITUDE_API_KEY");
        }

        public static void SetUserId(long userId)
        {
            trackingUserId = userId;
            _loginTimestamp = TimeUtil.UtcNow();

            // The client is created before SendBatches runs, because both the flush and later live
            // tracking use it.
            _amplitudeClient = AmplitudeClient.InstanceFor(userId.ToString(), true, new Dictionary<string, object>());
            _amplitudeClient.StartSession();

            SendBatches();
        }

        private static readonly List<BatchedEvent> BatchedEvents = new List<BatchedEvent>();

        private static void SendBatches()
        {
            if (BatchedEvents.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                foreach (var batchedEvent in BatchedEvents)
                {
                    _amplitudeClient.Track(batchedEvent.EventName, batchedEvent.eventParams);
                }
                
                // Cleared only after every queued event was tracked; if Track throws, the whole
                // list is kept and the error is reported instead.
                BatchedEvents.Clear();
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e,  "Failed sending batched events!");
            }
        }

        public static void RemoveUniqueTrackingId()
        {
            SecureStorage.Remove(UniqueTrackingUserId);
        }

        public static void SendEvent(string eventId)
        {
            SendEvent(eventId, new Dictionary<string, object>());
        }

        public static void SendEvent(string eventId, IDictionary<string, object> parameters)
        {
            // Outside production nothing is queued either, so events from that time are never sent
            // later.
            if (!SettingsModel.PRODUCTION)
            {
                return;
            }

            try
            {
                // These keys are written into the caller's own dictionary, and a queued event
                // holds that same dictionary, so later changes the caller makes show up when the
                // queue is flushed.
                parameters.AddOrOverwrite("loginTimestamp", _loginTimestamp.ToString());
                parameters.AddOrOverwrite("eventTimestamp", TimeUtil.UtcNow().ToString());
                parameters.AddOrOverwrite("buildNumber", VersionTracking.CurrentBuild);
                parameters.AddOrOverwrite("userIdMod2", (trackingUserId % 2).ToString());

                // A non-positive id means no login has been recorded yet, so the event waits in
                // BatchedEvents until SetUserId.
                if (trackingUserId > 0)
                {
                    _amplitudeClient.Track(eventId, parameters);
                }
                else
                {
                    var batchedEvent = new BatchedEvent()
                    {
                        EventName = eventId,
                        eventParams = parameters
                    };
                    
                    BatchedEvents.Add(batchedEvent);
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e,  "Failed sending event to our server!");
            }
        }
    }
}
