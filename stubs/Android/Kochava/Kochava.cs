// Stand-in of the Android host: the Kochava tracker (events and identity links are recorded).
using System.Collections.Generic;

namespace Com.Kochava.Base
{
    public interface IAttributionListener
    {
        void OnAttributionReceived(string attribution);
    }

    public interface IAttributionUpdateListener
    {
        void OnAttributionUpdated(string attribution);
    }
}

namespace Kochava.Tracker
{
    public enum EventType
    {
        Purchase,
    }

    public class Event
    {
        public Event(EventType type)
        {
            Type = type;
        }

        public EventType Type { get; }
        public string Name { get; set; }
        public double Price { get; set; }
        public string Currency { get; set; }
    }

    public static class Client
    {
        public static List<Event> SentEvents { get; } = new List<Event>();

        public static Dictionary<string, string> IdentityLink { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Only records the event in SentEvents rather than sending it to the tracking service as
        /// the real client does.
        /// </summary>
        public static void SendEvent(Event e) => SentEvents.Add(e);

        public static void SetIdentityLink(Dictionary<string, string> identity)
        {
            foreach (var pair in identity)
                IdentityLink[pair.Key] = pair.Value;
        }
    }
}
