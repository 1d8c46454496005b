/*
 * Defines the message shapes for analytics calls. There are single and batched client events, each
 * with a list of named parameters, and an attribution upload with its status reply. Each request
 * exposes its endpoint path through a static Url, so the path belongs to the type and is not a
 * member of a serialized instance.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages
{
    public class AnalyticsDefinition
    {
        public class ClientEventRequest
        {
            public string eventName;
            public long userId;
            /// <summary>
            /// Starts as an empty list, so parameters can be added without a null check.
            /// </summary>
            public List<EventData> paramsList = new List<EventData>();
            public bool sendAsServerEventAlso;

            public static string Url
            {
                get => "/analytics/client/event";
            }
        }

        public class BatchClientEventRequest
        {
            public List<ClientEventRequest> requests;

            public static string Url
            {
                get => "/analytics/client/batch";
            }
        }
        
        public class BatchClientEventResponse
        {
            
        }

        public class EventData
        {
            public string paramName;
            public object paramValue;
        }

        public class SendAttributionDataRequest
        {
            public string attribution;
            public static string Url = "/analytics/client/attribution";
        }

        public class SendAttributionDataResponse
        {
            public int status;
        }
    }
}
