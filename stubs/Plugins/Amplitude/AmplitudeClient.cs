// Stand-in for the Amplitude analytics client: tracked events are recorded in TrackedEvents, nothing is sent.
using System.Collections.Generic;

namespace QuoteTest.Scripts.Utilities.Analytics.Amplitude
{
    public class AmplitudeClient
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> TrackedEvents =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void Initialize(string apiKey)
        {
        }

        public static AmplitudeClient InstanceFor(string userId, bool trackSessions, Dictionary<string, object> userProperties)
        {
            return new AmplitudeClient();
        }

        public void StartSession()
        {
        }

        public void Track(string eventName, IDictionary<string, object> properties)
        {
            TrackedEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, properties));
        }
    }
}
