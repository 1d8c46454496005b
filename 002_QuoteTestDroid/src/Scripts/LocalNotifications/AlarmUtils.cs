namespace QuoteTest.Droid.Scripts.LocalNotifications
{
    #region Directives

    using System;
    using System.Collections.Generic;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Org.Json;
    using QuoteTest.Scripts.Utilities;
    using QuoteTest.Scripts.Utilities.Analytics;

    #endregion

    /// <summary>
    ///Class used to handle the alarms
    /// </summary>
    public class AlarmUtils
    {
        #region Variables

        /// <summary>
        /// The tag used to identify the id of the alarms stored in the player prefs
        /// </summary>
        static string sTagAlarms = ":alarms";

        #endregion

        /// <summary>
        /// Cancel all the alarms saved
        /// </summary>
        /// <param name="context">Context used to get the pending intent</param>
        /// <param name="intent">Intent with the information of the broadcast</param>
        /// <param name="notificationId">Notification ID</param>
        public static void CancelAlarm(Context context, Intent intent, int notificationId)
        {
            try
            {
                var alarms = context.GetSystemService(Context.AlarmService) as AlarmManager;
                // From Android 12 (S) on, a PendingIntent must declare its mutability;
                // CancelCurrent drops any existing match before a new one is made.
                var flags = Build.VERSION.SdkInt >= BuildVersionCodes.S
                    ? PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable
                    : PendingIntentFlags.CancelCurrent;
                // The notification id is the request code, matching the one ShowLater used.
                // PendingIntent matching ignores extras, so a plain AlarmHandler intent with that
                // code finds the scheduled alarm.
                var pendingIntent = PendingIntent.GetBroadcast(context, notificationId, intent, flags);
                alarms?.Cancel(pendingIntent);
                pendingIntent?.Cancel();
                // The stored id is dropped so the list keeps matching what is scheduled.
                RemoveAlarmId(context, notificationId);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

        /// <summary>
        /// Cancell all the alarms
        /// </summary>
        /// <param name="context">Context used to get the pending intent</param>
        /// <param name="intent">Intent with the information of the broadcast</param>
        public static void CancelAllAlarms(Context context, Intent intent)
        {
            // Only alarms whose ids were saved in the stored list are reached.
            var alarmIds = GetAlarmIds(context);
            foreach (var id in alarmIds)
            {
                CancelAlarm(context, intent, id);
            }
        }

        /// <summary>
        /// Checks if there is an alarm associated with a notification ID
        /// </summary>
        /// <param name="context">Context used to get the alarm service</param>
        /// <param name="intent">Intent with the information of the broadcast</param>
        /// <param name="notificationId">Notification ID</param>
        /// <returns></returns>
        public static bool HasAlarm(Context context, Intent intent, int notificationId)
        {
            // NoCreate makes GetBroadcast return null rather than create an intent, so this check
            // has no side effect.
            var flags = Build.VERSION.SdkInt >= BuildVersionCodes.S
                ? PendingIntentFlags.NoCreate | PendingIntentFlags.Immutable
                : PendingIntentFlags.NoCreate;
            return PendingIntent.GetBroadcast(context, notificationId, intent, flags) != null;
        }

        /// <summary>
        /// Save the alarm's id at the player preferences
        /// </summary>
        /// <param name="context">Context used to get the package name</param>
        /// <param name="id">The alarm's id</param>
        public static void SaveAlarmId(Context context, int id)
        {
            var alarmIds = GetAlarmIds(context);
            // Duplicates are skipped so each id is stored once.
            if (alarmIds.Contains(id))
            {
                return;
            }

            alarmIds.Add(id);
            SaveIdsInPreferences(context, alarmIds);
        }

        /// <summary>
        /// Remove the alarm's id from the player prefs
        /// </summary>
        /// <param name="context">Context used to get the package name</param>
        /// <param name="id">The alarm's id</param>
        static void RemoveAlarmId(Context context, int id)
        {
            var alarmIds = GetAlarmIds(context);
            // Walks backward so RemoveAt does not shift entries still to be checked; every copy of
            // the id is removed.
            for (var i = alarmIds.Count - 1; i >= 0; i--)
            {
                if (alarmIds[i] == id)
                {
                    alarmIds.RemoveAt(i);
                }
            }

            SaveIdsInPreferences(context, alarmIds);
        }

        /// <summary>
        /// Gets the list of alarm ids from the player prefs
        /// </summary>
        /// <param name="androidContext">Context used to get the package name</param>
        /// <returns></returns>
        static List<int> GetAlarmIds(Context androidContext)
        {
            var alarmIds = new List<int>();
            try
            {
                // The key is the package name followed by ":alarms", for example
                // "<package>:alarms".
                var json = PlayerPrefsUtil.GetObject<string>(androidContext.PackageName + sTagAlarms);
                if (string.IsNullOrEmpty(json))
                {
                    // A missing or empty value reads as an empty list.
                    json = "[]";
                }

                var jsonArray = new JSONArray(json);
                for (var i = 0; i < jsonArray.Length(); i++)
                {
                    alarmIds.Add(jsonArray.GetInt(i));
                }
            }
            catch (Exception e)
            {
                // On a parse error the ids read before the failure are still returned.
                AnalyticsTracker.TrackError(e);
            }

            return alarmIds;
        }

        /// <summary>
        /// Saves the list of ids at the player prefs as string
        /// </summary>
        /// <param name="androidContext">Context used to get the package name</param>
        /// <param name="lstIds">List of ids to save at the player prefs</param>
        static void SaveIdsInPreferences(Context androidContext, List<int> lstIds)
        {
            var jsonArray = new JSONArray();
            foreach (var id in lstIds)
            {
                jsonArray.Put(id);
            }

            // Overwrites the whole stored list each time.
            PlayerPrefsUtil.AddObject(androidContext.PackageName + sTagAlarms, jsonArray.ToString());
        }
    }
}
