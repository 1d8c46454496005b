using System.Collections.Generic;

namespace QuoteTest.Scripts.Utilities.Analytics
{
    /// <summary>
    /// A platform analytics backend that takes named events with string parameters.
    /// </summary>
    public interface IAnalyticsImpl
    {
        void SendEvent(string eventId);

        void SendEvent(string eventId, string paramName, string value);

        void SendEvent(string eventId, IDictionary<string, string> parameters);
    }
}
