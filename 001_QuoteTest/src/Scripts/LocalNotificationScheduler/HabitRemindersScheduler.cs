/*
 * Builds the habit-related local notifications and appends them to a list the caller passes in.
 * Each habit first schedules its own reminders into that list. Shared weekly and monthly reminders
 * from the app's habit settings are added only when at least one habit of that frequency exists.
 * If every habit of that frequency reports fully completed, those reminders start from the next
 * week or month instead of today. An evening progress summary is then added for each day in a
 * configured look-ahead. It counts the habits due that day and, for today only, the habits already
 * completed.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Utilities.LocalNotifications;
using DateTimeExtensions = QuoteTest.Scripts.Utilities.Extensions.DateTimeExtensions;
using StringExtensions = QuoteTest.Scripts.Utilities.Extensions.StringExtensions;

namespace QuoteTest.Scripts.LocalNotificationScheduler
{
    public class HabitRemindersScheduler
    {
        /// <summary>
        /// Single shared instance; the private constructor below keeps other code from creating
        /// more.
        /// </summary>
        public static HabitRemindersScheduler Instance = new HabitRemindersScheduler();

        private HabitRemindersScheduler()
        {
        }

        /// <summary>
        /// Appends in a fixed order: each habit's own reminders, then shared weekly, then shared
        /// monthly, then the daily progress summaries. Nothing in the list is cleared or
        /// deduplicated here.
        /// </summary>
        public void CreateNotifications(List<NotificationRequest> notifications)
        {
            List<HabitWrapper> habits = HabitModel.Instance.GetAllHabits();
            // The "has" flags start false so shared reminders are skipped when no habit of that
            // unit exists. The "all completed" flags start true and are only ever turned off.
            bool hasWeeklyHabits = false, hasMonthlyHabits = false;
            bool allWeeklyHabitsCompleted = true, allMonthlyHabitsCompleted = true;

            DateTime today = TimeUtil.GetTodayMidnight();
            for (int i = 0; i < habits.Count; i++)
            {
                HabitWrapper habit = habits[i];
                // Each habit writes its own reminders before the aggregate checks below, so
                // per-habit entries come first in the list.
                habit.ScheduleReminders(notifications);

                // A habit has one FrequencyUnit, so it feeds at most one of these two checks;
                // other units affect neither.
                if (habit.FrequencyUnit == FrequencyUnit.Weekly)
                {
                    hasWeeklyHabits = true;
                    if (!habit.IsFullyCompleted())
                    {
                        allWeeklyHabitsCompleted = false;
                    }
                }

                if (habit.FrequencyUnit == FrequencyUnit.Monthly)
                {
                    hasMonthlyHabits = true;
                    if (!habit.IsFullyCompleted())
                    {
                        allMonthlyHabitsCompleted = false;
                    }
                }
            }

            if (hasWeeklyHabits)
            {
                ScheduleWeeklyReminders(today, allWeeklyHabitsCompleted, notifications);
            }

            if (hasMonthlyHabits)
            {
                ScheduleMonthlyReminders(today, allMonthlyHabitsCompleted, notifications);
            }

            // Runs even with an empty habit list; then every day has zero counts and no progress
            // notification is produced.
            ScheduleHabitProgressNotification(today, habits, notifications);
        }

        /// <summary>
        /// The date cursor is carried from one configured reminder to the next. Each reminder's day
        /// is therefore found starting from the previous reminder's date, not from today, and the
        /// list order of the reminders matters.
        /// </summary>
        private void ScheduleWeeklyReminders(DateTime today, bool allCompletedForThisWeek,
            List<NotificationRequest> localNotifications)
        {
            // The cursor starts on today's date; `today` already comes from GetTodayMidnight.
            DateTime weeklyScheduledDateTime = TimeUtil.GetDateZeroTime(today);
            if (allCompletedForThisWeek)
            {
                // When every weekly habit is done, the search starts a week ahead, so no shared
                // reminder is produced for the current week.
                weeklyScheduledDateTime = TimeUtil.ForwardToNextWeek(weeklyScheduledDateTime);
            }

            List<HabitSettings.WeeklyReminderData> allWeeklyReminders =
                Messages.AppMechanics.AppMechanics.Instance.habitSettings.WeeklyDaysReminders;
            for (int i = 0; i < allWeeklyReminders.Count; i++)
            {
                HabitSettings.WeeklyReminderData weeklyReminder = allWeeklyReminders[i];
                weeklyScheduledDateTime = TimeUtil.ForwardToDayOfWeek(weeklyScheduledDateTime, weeklyReminder.DayOfWeek);
                weeklyScheduledDateTime = weeklyScheduledDateTime.ChangeTime(weeklyReminder.Hours, weeklyReminder.Minutes);

                // The comparison is against today's midnight, not the current time. A reminder set
                // for earlier today is therefore still added, and only dates before today are
                // dropped.
                if (weeklyScheduledDateTime < today)
                {
                    continue;
                }

                NotificationRequest weeklyReminderNotification = new NotificationRequest
                {
                    Title = weeklyReminder.ReminderTitle,
                    Description = weeklyReminder.ReminderDescription,
                    NotifyTime = weeklyScheduledDateTime,
                    NotificationId = weeklyScheduledDateTime.GetHashCode(),
                    BadgeNumber = 1,
                };

                // The returning data marks this as a system habit reminder for the weekly unit. It
                // is serialized to JSON and comes back when the notification is acted on.
                LocalNotificationSchedulerData localNotificationSchedulerData = new LocalNotificationSchedulerData
                {
                    NotificationType = NotificationType.SystemHabitReminder,
                    habitFrequencyUnit = FrequencyUnit.Weekly,
                };

                weeklyReminderNotification.ReturningData =
                    LocalNotificationSchedulerData.Serialize(localNotificationSchedulerData);
                localNotifications.Add(weeklyReminderNotification);
            }
        }

        /// <summary>
        /// Same flow as the weekly method, using day-of-month steps and a whole-month skip when all
        /// monthly habits are completed.
        /// </summary>
        private void ScheduleMonthlyReminders(DateTime today, bool allCompletedForThisMonth,
            List<NotificationRequest> localNotifications)
        {
            DateTime monthlyScheduledDateTime = TimeUtil.GetDateZeroTime(today);
            if (allCompletedForThisMonth)
            {
                monthlyScheduledDateTime = TimeUtil.ForwardToNextMonth(monthlyScheduledDateTime);
            }

            List<HabitSettings.MonthReminderData> allMonthlyReminders =
                Messages.AppMechanics.AppMechanics.Instance.habitSettings.MonthlyReminders;
            for (int i = 0; i < allMonthlyReminders.Count; i++)
            {
                HabitSettings.MonthReminderData monthlyReminder = allMonthlyReminders[i];
                monthlyScheduledDateTime = TimeUtil.ForwardToDayOfMonth(monthlyScheduledDateTime, monthlyReminder.DayOfMonth);
                monthlyScheduledDateTime =
                    monthlyScheduledDateTime.ChangeTime(monthlyReminder.Hours, monthlyReminder.Minutes);

                // As with the weekly reminders, only dates before today's midnight are skipped; an
                // earlier time today is still kept.
                if (monthlyScheduledDateTime < today)
                {
                    continue;
                }

                NotificationRequest monthlyReminderNotification = new NotificationRequest
                {
                    Title = monthlyReminder.ReminderTitle,
                    Description = monthlyReminder.ReminderDescription,
                    NotifyTime = monthlyScheduledDateTime,
                    NotificationId = monthlyScheduledDateTime.GetHashCode(),
                    BadgeNumber = 1,
                };

                LocalNotificationSchedulerData localNotificationSchedulerData = new LocalNotificationSchedulerData
                {
                    NotificationType = NotificationType.SystemHabitReminder,
                    habitFrequencyUnit = FrequencyUnit.Monthly,
                };

                monthlyReminderNotification.ReturningData =
                    LocalNotificationSchedulerData.Serialize(localNotificationSchedulerData);
                localNotifications.Add(monthlyReminderNotification);
            }
        }

        /// <summary>
        /// Exits at once when the evening progress reminder is turned off. Otherwise it walks
        /// NumberOfDaysForward days starting at today and adds at most one notification per day. A
        /// daily habit counts on every day it is eligible. A weekly habit counts only when moving
        /// the date to Sunday leaves it unchanged. A monthly habit counts only when moving the date
        /// to month end leaves it unchanged.
        /// </summary>
        private void ScheduleHabitProgressNotification(DateTime today, List<HabitWrapper> allHabits,
            List<NotificationRequest> localNotifications)
        {
            if (!RemindersModel.Instance.EnabledHabitProgressEvening)
            {
                return;
            }

            HabitSettings habitSettings = Messages.AppMechanics.AppMechanics.Instance.habitSettings;

            DateTime dateTimeToCheckIn = today;
            // One payload object is built once and serialized into every day's notification, so
            // all of them carry the same returning data.
            LocalNotificationSchedulerData localNotificationSchedulerData = new LocalNotificationSchedulerData
            {
                NotificationType = NotificationType.HabitProgressReminder,
                habitFrequencyUnit = FrequencyUnit.Daily,
            };

            for (int i = 0; i < habitSettings.HabitProgressEveningReminder.NumberOfDaysForward; i++)
            {
                int numOfHabitsCompleted = 0;
                int habitsInDay = 0;
                foreach (HabitWrapper habitWrapper in allHabits)
                {
                    // Saves the count before this habit is examined, so the completion branch can
                    // tell whether the habit was already counted as due.
                    int prevHabitsInDay = habitsInDay;
                    if (habitWrapper.IsEligibleForDay(dateTimeToCheckIn))
                    {
                        if (habitWrapper.IsWeekly &&
                            dateTimeToCheckIn == TimeUtil.ForwardToDayOfWeek(dateTimeToCheckIn, DayOfWeek.Sunday))
                        {
                            habitsInDay++;
                        }

                        if (habitWrapper.IsMonthly &&
                            dateTimeToCheckIn == TimeUtil.ForwardToEndOfMonth(dateTimeToCheckIn))
                        {
                            habitsInDay++;
                        }

                        if (habitWrapper.IsDaily)
                        {
                            habitsInDay++;
                        }
                    }

                    // Completions are counted only on today's pass. A completed habit not counted
                    // as due today is added to habitsInDay, so habitsLeft never goes below zero.
                    // Example: a daily habit is due and done, and a weekly habit is done on a
                    // non-Sunday. The daily habit gives habitsInDay 1 and the fallback raises it
                    // to 2, with 2 completed and 0 left.
                    if (dateTimeToCheckIn == today && habitWrapper.IsCompletedForToday())
                    {
                        numOfHabitsCompleted++;
                        if (prevHabitsInDay == habitsInDay)
                        {
                            habitsInDay++;
                        }
                    }
                }

                // A day with nothing due and nothing done gets no notification, but the date still
                // advances.
                if (numOfHabitsCompleted == 0 && habitsInDay == 0)
                {
                    dateTimeToCheckIn = dateTimeToCheckIn.AddDays(1);
                    continue;
                }

                // Never negative, because each completed habit is also counted in habitsInDay.
                int habitsLeft = habitsInDay - numOfHabitsCompleted;

                TimeSpan habitProgressTimeStart = RemindersModel.Instance.HabitProgressTimeSpan;
                // Only the hours and minutes of the user's configured progress time are used.
                DateTime scheduledTime = dateTimeToCheckIn.ChangeTime(habitProgressTimeStart.Hours, habitProgressTimeStart.Minutes);

                // The description has up to two lines, a completed count then a remaining count,
                // joined by a newline only when both appear. Examples: 2 done and 3 left gives
                // "Completed 2 habits\n3 habits left"; 0 done and 1 left gives "1 habit left". It
                // is never left empty here, because days with no due and no completed habits were
                // skipped earlier.
                string description = string.Empty;

                if (numOfHabitsCompleted > 0)
                {
                    if (numOfHabitsCompleted > 1)
                    {
                        description =
                            "Completed {0} habits".SwapPlaceholders(numOfHabitsCompleted);
                    }
                    else
                    {
                        description =
                            "Completed 1 habit";
                    }
                }

                if (habitsLeft > 0)
                {
                    string endOfFirstLine = numOfHabitsCompleted > 0 ? "\n" : "";

                    if (habitsLeft > 1)
                    {
                        description +=
                            endOfFirstLine + "{0} habits left".SwapPlaceholders(habitsLeft);
                    }
                    else
                    {
                        description +=
                            endOfFirstLine + "1 habit left";
                    }
                }

                NotificationRequest localNotificationRequest = new NotificationRequest()
                {
                    Title = habitSettings.HabitProgressEveningReminder.Title,
                    NotifyTime = scheduledTime,
                    NotificationId = scheduledTime.GetHashCode(),
                    Description = description,
                    BadgeNumber = 1,
                    ImageAttachment = "notification_habit_progress.png",
                    ReturningData = LocalNotificationSchedulerData.Serialize(localNotificationSchedulerData),
                };

                localNotifications.Add(localNotificationRequest);

                // Advances to the next day being checked; the skip branch above does the same
                // before continuing.
                dateTimeToCheckIn = dateTimeToCheckIn.AddDays(1);
            }
        }
    }
}
