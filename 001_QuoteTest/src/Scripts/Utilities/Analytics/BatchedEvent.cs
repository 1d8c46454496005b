using System.Collections.Generic;

namespace QuoteTest.Scripts.Utilities.Analytics
{
    /// <summary>
    /// An event raised before the tracking user id was known, held until it can be sent.
    /// </summary>
    public class BatchedEvent
    {
        public string EventName;
        public IDictionary<string, object> eventParams;
    }
}
