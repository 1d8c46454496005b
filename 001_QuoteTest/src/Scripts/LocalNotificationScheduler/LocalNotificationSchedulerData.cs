/*
 * Holds the payload attached to each scheduled notification, which comes back when the
 * notification is opened or an action is tapped. It travels as a JSON string through
 * Newtonsoft.Json. Serialize and Deserialize report any exception to analytics and return null
 * instead of throwing, so callers must handle a null string or a null object.
 */
using System;
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Scripts.LocalNotificationScheduler
{
    public class LocalNotificationSchedulerData
    {
        /// <summary>
        /// Only the fields that matter for the notification type are filled. Quote notifications
        /// set quoteId, and habit reminders set habitFrequencyUnit.
        /// </summary>
        public NotificationType NotificationType;
        public long quoteId; // Id of Quote
        public int habitFrequencyUnit; // Id of FrequencyUnit

        /// <summary>
        /// Serialized along with the rest of the payload when set; the habit-complete action
        /// handler reads its Id.
        /// </summary>
        public HabitWrapper HabitWrapper;

        public string ServerAddress;

        public string HabitKey;

        public static string Serialize(LocalNotificationSchedulerData localNotificationScheduler)
        {
            try
            {
                string serializeObject = JsonConvert.SerializeObject(localNotificationScheduler);
                return serializeObject;
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "FAILED TO SERIALIZE OBJECT " + e);
            }

            return null;
        }

        public static LocalNotificationSchedulerData Deserialize(string localNotificationSchedulerData)
        {
            try
            {
                LocalNotificationSchedulerData localNotificationScheduler =
                    JsonConvert.DeserializeObject<LocalNotificationSchedulerData>(localNotificationSchedulerData);
                return localNotificationScheduler;
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "FAILED TO DESERIALIZE OBJECT " + e);
            }

            return null;
        }
    }
}
