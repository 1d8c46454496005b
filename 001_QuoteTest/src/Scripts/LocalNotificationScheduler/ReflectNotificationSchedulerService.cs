/*
 * Rebuilds the local notification queue on each call. It first adds a tutorial reminder. When
 * UserId is not -1, quote and habit-reminder requests are added too. It then sorts by time, drops
 * times that have passed, and hands at most 62 requests to LocalNotificationService with badge
 * numbers counting up from 1. Any exception is caught and sent to AnalyticsTracker, so the caller
 * never sees it.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.LocalNotifications;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Scripts.LocalNotificationScheduler
{
    public class ReflectNotificationSchedulerService
    {
        /// <summary>
        /// Only this many requests are shown per run. Later ones are dropped after sorting.
        /// </summary>
        private const int maxNotifications = 62;
        public static void ScheduleNotifications()
        {
            try
            {
                List<NotificationRequest> notifications = new List<NotificationRequest>();

                ScheduleNotificationForNonCompletedFtue(notifications);

                // With UserId -1, the quote and habit schedulers are skipped.
                if(UserModel.Instance.UserId == -1L && notifications.Count == 0)
                    return;
                
                if (UserModel.Instance.UserId != -1L)
                {
                    QuoteScheduler.Instance.ScheduleNotifications(notifications);
                    HabitRemindersScheduler.Instance.CreateNotifications(notifications);
                }

                // The sort must come before numbering so the earliest notification gets badge 1.
                // For example, times of +3h, +1h and -1h sort to -1h, +1h, +3h. Then -1h is
                // removed, +1h gets badge 1 and +3h gets badge 2.
                notifications.Sort(Compare);
                DateTime now = DateTime.Now;
                // For a null NotifyTime, the lifted comparison is false, so such requests are
                // kept.
                notifications.RemoveAll((notification) =>
                                            notification.NotifyTime <= now);
                
                for (int i = 0; i < notifications.Count && i < maxNotifications; i++)
                {
                    NotificationRequest request = notifications[i];
                    request.BadgeNumber = i + 1;
                    LocalNotificationService.Current.Show(request);
                }
            }
            catch(Exception e)
            {
                AnalyticsTracker.TrackError(e, null);
            }
        }
        
        /// <summary>
        /// Adds at most one request. A UserId of -1 gets the journey prompt. Otherwise it is the
        /// complete-habit prompt, added only while that tutorial step is not completed.
        /// </summary>
        private static void ScheduleNotificationForNonCompletedFtue(List<NotificationRequest> notifications)
        {
            if (UserModel.Instance.UserId == -1L)
            {
                NotificationRequest request = new NotificationRequest();
                request.Title = "Start your journey!";
                request.Description = "Discover how to build habits and principles with confidence!";
                
                // Set one day after this call, so each new run moves it forward again.
                request.NotifyTime = DateTime.Now.AddDays(1);
                request.ReturningData = LocalNotificationSchedulerData.Serialize(new LocalNotificationSchedulerData { NotificationType = NotificationType.TutorialFtue });
                notifications.Add(request);
                
            }

            else if (!TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit))
            {
                NotificationRequest request = new NotificationRequest();
                request.Title = "Your one step away!";
                request.Description = "Complete your first habit!";
                request.NotifyTime = DateTime.Now.AddDays(1);
                request.ReturningData = LocalNotificationSchedulerData.Serialize(new LocalNotificationSchedulerData { NotificationType = NotificationType.TutorialCompleteHabit });
                notifications.Add(request);
            }
        }
        
        /// <summary>
        /// Sorts ascending by NotifyTime. If either time is null, the pair is treated as equal.
        /// </summary>
        private static int Compare(NotificationRequest l1, NotificationRequest l2)
        {
            if(l1.NotifyTime != null && l2.NotifyTime != null)
                return l1.NotifyTime.Value.CompareTo(l2.NotifyTime.Value);
            else
            {
                return 0;
            }
        }
    }
}
