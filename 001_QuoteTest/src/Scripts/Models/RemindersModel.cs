/*
 * Singleton holding the user's reminder preferences: how many notifications, their daily start and
 * end times, a reflect reminder time and an evening habit-progress reminder. Initialize loads each
 * value from device preferences when stored. Otherwise it takes the default from dynamic settings
 * or app mechanics and writes it back, so the device value wins from then on. The Update methods
 * keep StartAt strictly before EndAt.
 */
using System;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models
{
    public class RemindersModel
    {
        private RemindersModel()
        {
        }
        
        public TimeSpan StartAt { get; private set; }
        public TimeSpan EndAt { get; private set; }
        public TimeSpan ReflectReminderStartAt { get; private set; }
        public bool EnabledHabitProgressEvening { get; private set; }
        public TimeSpan HabitProgressTimeSpan { get; private set; }

        public static RemindersModel Instance { get; } = new RemindersModel();


        /// <summary>
        /// Stays within MinNotifications and the server's MaxNotifications when changed through the
        /// increment and decrement methods.
        /// </summary>
        public int NumOfNotifications { get; private set; }
        
        public const int MinNotifications = 1;
        public const int MinutesIncrement = 30;
        
        /// <summary>
        /// Preference keys. Changing one makes existing installs fall back to the defaults on the
        /// next Initialize.
        /// </summary>
        private const string NumNotificationsKey = "NumNotificationsKey";
        private const string StartAtNotificationKey = "StartAtNotificationKey";
        private const string EndAtNotificationKey = "EndAtNotificationKey";
        private const string StartReflectReminderKey = "ReflectReminderKey";
        private const string EnabledHabitProgressEveningKey = "EnabledHabitProgressEveningKey";
        private const string HabitProgressEveningTimeKey = "HabitProgressEveningTimeKey";

        /// <summary>
        /// The login response is not read. SettingsModel.DynamicSettings with its ReminderSettings
        /// must already be loaded, or the default lookups throw. The same holds for the
        /// AppMechanics habit settings when no evening time is stored.
        /// </summary>
        public void Initialize(LoginResponse loginResponse)
        {
            InitNumNotifications();
            InitStartAtNotificationTime();
            InitEndAtNotifictionTime();
            InitReflectReminderNotification();
            InitHabitProgressEvening();
        }

        /// <summary>
        /// Returns the count after the attempt: with a maximum of 5 and 5 set, 6 &lt;= 5 fails and
        /// 5 is returned unchanged.
        /// </summary>
        public int IncrementNumNotificationsAndGet()
        {
            if (NumOfNotifications + 1 <= SettingsModel.Instance.DynamicSettings.ReminderSettings.MaxNotifications)
            {
                SetNotificationNumber(NumOfNotifications + 1);
            }

            return NumOfNotifications;
        }

        /// <summary>
        /// Never drops below MinNotifications: at 1 the call leaves 1.
        /// </summary>
        public int DecrementNumNotificationsAndGet()
        {
            if (NumOfNotifications - 1 >= MinNotifications)
            {
                SetNotificationNumber(NumOfNotifications - 1);
            }

            return NumOfNotifications;
        }

        /// <summary>
        /// Keeps the property and the stored preference in step for each change made by increment,
        /// decrement or default.
        /// </summary>
        private void SetNotificationNumber(int newValue)
        {
            NumOfNotifications = newValue;
            PlayerPrefsUtil.Add(NumNotificationsKey, newValue);
        }

        private void InitReflectReminderNotification()
        {
            if (!PlayerPrefsUtil.HasKey(StartReflectReminderKey))
            {
                SetReflectStartAtNotification(new TimeSpan(SettingsModel.Instance.DynamicSettings.ReminderSettings.StartHourForReflectReminder, 0, 0));
            }
            else
            {
                // The reflect time is stored with AddObject and read with GetObject, while start
                // and end use Add and GetTimeSpan. Each key must be read with the method matching
                // how it was written.
                ReflectReminderStartAt = PlayerPrefsUtil.GetObject<TimeSpan>(StartReflectReminderKey);
            }
        }

        private void InitNumNotifications()
        {
            if (!PlayerPrefsUtil.HasKey(NumNotificationsKey))
            {
                SetNotificationNumber(SettingsModel.Instance.DynamicSettings.ReminderSettings.StartNumberOfNotifications);
            }
            else
            {
                NumOfNotifications = PlayerPrefsUtil.GetInt(NumNotificationsKey);
            }
        }

        private void InitStartAtNotificationTime()
        {
            if (!PlayerPrefsUtil.HasKey(StartAtNotificationKey))
            {
                SetStartAtNotification(new TimeSpan(SettingsModel.Instance.DynamicSettings.ReminderSettings.StartHour, 0, 0));
            }
            else
            {
                StartAt = PlayerPrefsUtil.GetTimeSpan(StartAtNotificationKey);
            }
        }
        
        private void InitEndAtNotifictionTime()
        {
            if (!PlayerPrefsUtil.HasKey(EndAtNotificationKey))
            {
                SetEndAtNotificationTime(new TimeSpan(SettingsModel.Instance.DynamicSettings.ReminderSettings.EndHour, 0, 0));
            }
            else
            {
                EndAt = PlayerPrefsUtil.GetTimeSpan(EndAtNotificationKey);
            }
        }
        
        private void SetStartAtNotification(TimeSpan time)
        {
            PlayerPrefsUtil.Add(StartAtNotificationKey, time);
            StartAt = time;
        }

        private void SetEndAtNotificationTime(TimeSpan time)
        {
            PlayerPrefsUtil.Add(EndAtNotificationKey, time);
            EndAt = time;
        }
        
        private void SetReflectStartAtNotification(TimeSpan time)
        {
            PlayerPrefsUtil.AddObject(StartReflectReminderKey, time);
            ReflectReminderStartAt = time;
        }
        
        /// <summary>
        /// Rejected silently unless strictly earlier than EndAt: with EndAt 22:00, a start of 22:00
        /// is ignored and 21:30 is kept.
        /// </summary>
        public void UpdateStartAtTime(TimeSpan time)
        {
            if (time < EndAt)
            {
                SetStartAtNotification(time);
            }
        }

        /// <summary>
        /// Same rule from the other side: the new end must be strictly later than StartAt.
        /// </summary>
        public void UpdateEndAtTime(TimeSpan timeSpan)
        {
            if (StartAt < timeSpan)
            {
                SetEndAtNotificationTime(timeSpan);
            }
        }

        /// <summary>
        /// No range check is made, so any time is stored.
        /// </summary>
        public void UpdateReflectStartAt(TimeSpan timeSpan)
        {
            SetReflectStartAtNotification(timeSpan);
        }

        /// <summary>
        /// The enabled flag defaults to true, and the time to the app mechanics reminder hour and
        /// minute. The two are stored under separate keys and defaulted independently.
        /// </summary>
        private void InitHabitProgressEvening()
        {
            if (!PlayerPrefsUtil.HasKey(EnabledHabitProgressEveningKey))
            {
                SetEnabledHabitProgressEvent(true);
            }
            else
            {
                EnabledHabitProgressEvening = PlayerPrefsUtil.GetBool(EnabledHabitProgressEveningKey);
            }

            if (!PlayerPrefsUtil.HasKey(HabitProgressEveningTimeKey))
            {
                var reminderData = AppMechanics.Instance.habitSettings.HabitProgressEveningReminder;

                SetHabitProgressEveningTime(new TimeSpan(reminderData.ReminderHour, reminderData.ReminderMinute, 0));
            }
            else
            {
                HabitProgressTimeSpan = PlayerPrefsUtil.GetTimeSpan(HabitProgressEveningTimeKey);
            }
        }

        public void SetEnabledHabitProgressEvent(bool enabled)
        {
            PlayerPrefsUtil.AddBool(EnabledHabitProgressEveningKey, enabled);
            EnabledHabitProgressEvening = enabled;
        }
        
        public void SetHabitProgressEveningTime(TimeSpan timeSpan)
        {
            PlayerPrefsUtil.AddObject(HabitProgressEveningTimeKey, timeSpan);
            HabitProgressTimeSpan = timeSpan;
        }
    }
}
