 /*
  * Turns habit data received as HabitMsg into HabitWrapper objects that track scores, streaks,
  * levels and check-ins on the client, and converts them back with ToMsg. IncrementScore records a
  * check-in for CurrentDate, and CompleteSkippedHabit inserts one for an earlier day.
  * FindScoreForPreviousDays and GetLevelUpMilestones then walk that check-in list in list order.
  * ScheduleReminders expands each reminder time into a run of NotificationRequest objects whose
  * returning data carries a serialized copy of the habit. Levels come from the shared AppMechanics
  * habit settings, so HabitWrapper and HabitCheckWrapper construction, streak changes and
  * HabitScoreForTimeFrame.GetHabitLevel all need that instance to be available.
  */
 using System;
 using System.Collections.Generic;
 using System.Collections.ObjectModel;
 using System.Globalization;
 using static QuoteTest.Scripts.Messages.ApplicationDefinition;
 using QuoteTest.Scripts.Communication;
 using QuoteTest.Scripts.LocalNotificationScheduler;
 using QuoteTest.Scripts.LocalNotificationScheduler.Categories;
 using QuoteTest.Scripts.Messages.AppMechanics;
 using QuoteTest.Scripts.Models.Habits;
 using QuoteTest.Scripts.Models.Journal;
 using QuoteTest.Scripts.Models.Principles;
 using QuoteTest.Scripts.Utilities;
 using QuoteTest.Scripts.Utilities.Analytics;
 using QuoteTest.Scripts.Utilities.Extensions;
 using QuoteTest.Scripts.Utilities.LocalNotifications;
 using Newtonsoft.Json;
 
 namespace QuoteTest.Scripts.Messages.Habits
 {
     [Serializable]
     public class HabitWrapper
     {
         public long Id;
         public string Name;
         public DateTime Created;
         public string Icon;
         public string Trigger;
         public string ReminderMessage;
 
         public int Level;
         public int CurrentStreak;
         /// <summary>
         /// Set to today's midnight when the habit is built from a message, and nothing here moves
         /// it forward. IncrementScore, HadUpdateToday, IsCompletedForToday and GetScoreForDay all
         /// treat it as "today".
         /// </summary>
         public DateTime CurrentDate;
         public int TotalCheckins;
 
         [NonSerialized]
         public PrincipleWrapper MyPrinciple;
 
         /// <summary>
         /// Progress toward FrequencyNumber for the period containing CurrentDate. IncrementScore
         /// adds one per check-in, and no code here resets it.
         /// </summary>
         public int CurrentScore;
 
         public ObservableCollection<HabitNoteWrapper> Notes;
 
         public DateTime? LastUpdatedDate;
 
         /// <summary>
         /// Lazily built by GetLevelUpMilestones; it stays null until that is called, and
         /// IncrementScore extends it only once it exists.
         /// </summary>
         [NonSerialized]
         private List<HabitLevelUpMilestoneWrapper> levelUps;
 
         /// <summary>
         /// FrequencyNumber is the target count per unit. FrequencyUnit is 1 for daily (compared
         /// through HabitTypeDefault), 2 for weekly and 3 for monthly.
         /// </summary>
         public int FrequencyNumber = 1;
         public int FrequencyUnit = 1;
         /// <summary>
         /// Bit mask of active weekdays checked through HabitUtil.IsActiveOnDay; the default
         /// enables all seven.
         /// </summary>
         public int ReminderDays = ReminderDaysAll;
         public int HabitType = HabitTypeDefault;
         public List<ReminderTimeWrapper> Reminders = new List<ReminderTimeWrapper>();
         public List<HabitCheckWrapper> Checkins = new List<HabitCheckWrapper>();
 
         /// <summary>
         /// Parameterless constructor, which JsonConvert uses when DeepClone deserializes a copy.
         /// </summary>
         public HabitWrapper()
         {
         }
 
         public bool IsDefaultType => HabitType == HabitTypeDefault;
         public bool IsMoodHabit => HabitType == HabitTypeMood;
         public bool IsReflectPrinciple => HabitType == HabitTypeReflectPrinciple;
 
         /// <summary>
         /// principleId is not resolved here, so MyPrinciple stays null until set by the caller.
         /// CurrentDate is stamped with the local today at construction time.
         /// </summary>
         public HabitWrapper(HabitMsg habitMsg)
         {
             Id = habitMsg.id;
             Icon = habitMsg.icon;
             Name = habitMsg.name;
             Trigger = habitMsg.trigger;
             Created = habitMsg.createdTimestamp.UnixTimeStampToDateTime();
             FrequencyNumber = habitMsg.frequencyNumber;
             FrequencyUnit = habitMsg.frequencyUnit;
             Level = habitMsg.level;
             CurrentStreak = habitMsg.currentStreak;
             TotalCheckins = habitMsg.totalCheckins;
             ReminderDays = habitMsg.reminderDays;
             ReminderMessage = habitMsg.reminderMessage;
             // A null or empty reminder list becomes an empty list, then the reminders are ordered
             // with ReminderTimeWrapper.Compare.
             Reminders = !habitMsg.reminders.IsNullOrEmpty() ?
                 new List<ReminderTimeWrapper>(habitMsg.reminders.ConvertAll(r => new ReminderTimeWrapper(r))) :
                 new List<ReminderTimeWrapper>();
 
             Reminders.Sort(ReminderTimeWrapper.Compare);
             CurrentDate = TimeUtil.GetTodayMidnight();
             HabitType = habitMsg.habitType;
             CurrentScore = habitMsg.currentScore;
 
             // Check-ins keep the message's order and are not sorted here, yet the score and
             // milestone walks depend on that order.
             Checkins = habitMsg.habitChecks != null
                 ? habitMsg.habitChecks.ConvertAll(s => new HabitCheckWrapper(s))
                 : new List<HabitCheckWrapper>();
 
             // Each note is given a back reference to this habit, and the notes are sorted by
             // creation time before being placed in the observable collection.
             var notes = habitMsg.notes != null
                 ? new List<HabitNoteWrapper>(habitMsg.notes.ConvertAll(n => HabitNoteWrapper.GetWrapper(this, n)))
                 : new List<HabitNoteWrapper>();
 
             notes.Sort(HabitNoteWrapper.CompareByCreationTimestamp);
             Notes = new ObservableCollection<HabitNoteWrapper>(notes);
 
             // Rebuilt as a date-only midnight value, so it can equal CurrentDate exactly in
             // HadUpdateToday and IsCompletedForToday.
             if (habitMsg.lastUpdatedDate != null)
             {
                 LastUpdatedDate = new DateTime(habitMsg.lastUpdatedDate.year,
                     habitMsg.lastUpdatedDate.month,
                     habitMsg.lastUpdatedDate.day);
             }
         }
 
         public DateTime CreatedTimestampMidnight => TimeUtil.GetDateZeroTime(Created);
 
         /// <summary>
         /// For example, Name "Read" with Trigger "after dinner" gives "Read after dinner"; an
         /// empty trigger leaves just the name.
         /// </summary>
         public string NameWithTrigger =>
             string.IsNullOrEmpty(Trigger) ? Name : $"{Name} {Trigger}";
 
         /// <summary>
         /// Compares only the user-editable settings: scores, streak, level, check-ins, notes and
         /// HabitType are ignored. Both arguments must be non-null.
         /// </summary>
         public static bool HaveSameData(HabitWrapper h1, HabitWrapper h2)
         {
             if (h1.Id != h2.Id)
                 return false;
 
             if (!string.Equals(h1.Name, h2.Name))
                 return false;
 
             if (!string.Equals(h1.Icon, h2.Icon))
                 return false;
 
             if (!string.Equals(h1.Trigger, h2.Trigger))
                 return false;
 
             if (h1.FrequencyNumber != h2.FrequencyNumber)
                 return false;
 
             if (h1.FrequencyUnit != h2.FrequencyUnit)
                 return false;
 
             // Reminder days are compared only when the frequency unit is 1 (daily), the only unit
             // whose scheduling uses them.
             if (h1.FrequencyUnit == HabitTypeDefault &&
                 h1.ReminderDays != h2.ReminderDays)
                 return false;
 
             if (h1.Reminders.Count != h2.Reminders.Count)
                 return false;
 
             // Reminders match regardless of order: each of h1's times only has to appear
             // somewhere in h2. With equal counts, [8:00, 8:00] versus [8:00, 9:00] still passes.
             for (var i = 0; i < h1.Reminders.Count; i++)
             {
                 var reminderTime = h1.Reminders[i];
                 if (h2.Reminders.Find(r => ReminderTimeWrapper.Compare(reminderTime, r) == 0) == null)
                     return false;
             }
 
             if (!string.Equals(h1.ReminderMessage, h2.ReminderMessage))
                 return false;
 
             // Two habits without a principle compare equal here, but a habit with a principle
             // never matches one without.
             if (h1.MyPrinciple?.Id != h2.MyPrinciple?.Id)
                 return false;
 
             return true;
         }
 
         public bool IsActiveOnDay(DayOfWeek dayOfWeek) => HabitUtil.IsActiveOnDay(ReminderDays, dayOfWeek);
 
         /// <summary>
         /// 127, which sets the low seven bits, one per weekday.
         /// </summary>
         public const int ReminderDaysAll = (1 << 7) - 1;
 
         public bool IsEveryDay =>
             FrequencyUnit == HabitTypeDefault &&
             ReminderDays == ReminderDaysAll;
 
         public bool IsDaily => FrequencyUnit == HabitTypeDefault;
 
         public bool IsWeekly => FrequencyUnit == 2;
 
         public bool IsMonthly => FrequencyUnit == 3;
 
         /// <summary>
         /// Days before the creation date are never eligible. Weekly and monthly habits are
         /// eligible on any later day, while daily ones need an active weekday in ReminderDays.
         /// </summary>
         public bool IsEligibleForDay(DateTime dateTime)
         {
             if (dateTime < CreatedTimestampMidnight)
                 return false;
 
             return FrequencyUnit != HabitTypeDefault || (IsEveryDay || IsActiveOnDay(dateTime.DayOfWeek));
         }
 
         /// <summary>
         /// For CurrentDate the live counters are reported, and CheckinsOnDate is 1 or 0 depending
         /// on whether today counts as completed. Any other date is rebuilt from the check-in list.
         /// Dates must match CurrentDate exactly, including the time, to take the live path.
         /// </summary>
         public HabitScoreForTimeFrame GetScoreForDay(DateTime dateTime)
         {
             if (dateTime == CurrentDate)
             {
                 var checkinsOnDate = IsCompletedForToday() ? 1 : 0;
                 return new HabitScoreForTimeFrame()
                 {
                     Score = CurrentScore,
                     MaxScore = FrequencyNumber,
                     CheckinsOnDate = checkinsOnDate,
                     Date = dateTime,
                     FrequencyUnit = FrequencyUnit,
                     Streak = CurrentStreak,
                 };
             }
 
             var (score, streak, checkins) = FindScoreForPreviousDays(dateTime);
 
             return new HabitScoreForTimeFrame()
             {
                 Score = score,
                 MaxScore = FrequencyNumber,
                 CheckinsOnDate = checkins,
                 Date = dateTime,
                 FrequencyUnit = FrequencyUnit,
                 Streak = streak,
             };
         }
 
         /// <summary>
         /// Moves the date forward to a Sunday and scores that day, so a weekly habit is read at
         /// the end of its week.
         /// </summary>
         public HabitScoreForTimeFrame GetScoreForWeek(DateTime dateTime)
         {
             var forwardedDateTime = dateTime.ForwardToDayOfWeek(DayOfWeek.Sunday);
             return GetScoreForDay(forwardedDateTime);
         }
 
         public HabitScoreForTimeFrame GetScoreForMonth(DateTime dateTime)
         {
             var forwardedDateTime = dateTime.ForwardToEndOfMonth();
             return GetScoreForDay(forwardedDateTime);
         }
 
         /// <summary>
         /// Walks the check-ins in list order, starting from level 1 and the creation day. For
         /// levels 1, 1, 2, 2, 3 this yields two milestones: creation to the third check-in's date
         /// at level 2, then that date to the fifth check-in's date at level 3. The result is
         /// cached.
         /// </summary>
         public List<HabitLevelUpMilestoneWrapper> GetLevelUpMilestones()
         {
             if (levelUps != null)
                 return levelUps;
 
             levelUps = new List<HabitLevelUpMilestoneWrapper>();
 
             var startDate = Created.GetDateZeroTime();
             var currentLevel = 1;
 
             for (var i = 0; i < Checkins.Count; i++)
             {
                 var checkin = Checkins[i];
                 if (checkin.Level > currentLevel)
                 {
                     currentLevel = checkin.Level;
                     levelUps.Add(new HabitLevelUpMilestoneWrapper(startDate, checkin.Date, checkin.Level, this));
                     startDate = checkin.Date;
                 }
             }
 
             return levelUps;
         }
 
         /// <summary>
         /// Walks the check-ins from last to first and relies on them being in date order.
         /// Exact-date matches add to both score and checkins and supply the streak snapshot. For a
         /// weekly habit with Monday and Wednesday check-ins (snapshot 3) queried on that
         /// Wednesday, the result is score 2, streak 3, checkins 1.
         /// </summary>
         private (int score, int streakForDay, int checkins) FindScoreForPreviousDays(DateTime dateTime)
         {
             var score = 0;
             var checkinsOnDate = 0;
             int? streakForDate = null;
             for (var i = Checkins.Count - 1; i >= 0; i--)
             {
                 var checkin = Checkins[i];
                 var checkinDate = checkin.Date;
                 // Later check-ins are skipped, so the result reflects only what had happened up
                 // to that date.
                 if (checkinDate > dateTime)
                     continue;
 
                 if (checkinDate == dateTime)
                 {
                     score++;
                     checkinsOnDate++;
                     streakForDate = checkin.StreakSnapshot;
                 }
 
                 // Same-date check-ins were counted just above, so only earlier ones pass this
                 // point.
                 if (checkinDate >= dateTime)
                     continue;
 
                 // For a daily habit the first earlier check-in ends the walk. The streak is that
                 // day's snapshot if the date had a check-in, otherwise CurrentStreak.
                 if (FrequencyUnit == HabitTypeDefault)
                 {
                     if (streakForDate.HasValue)
                         break;
 
                     streakForDate = CurrentStreak;
                     break;
                 }
 
                 // Earlier check-ins in the same week add to the score. The first one outside the
                 // week stops the walk, falling back to CurrentStreak if no snapshot was found.
                 if (FrequencyUnit == 2)
                 {
                     if (checkinDate.DatesAreInTheSameWeek(dateTime))
                     {
                         score++;
                         if (!streakForDate.HasValue)
                         {
                             streakForDate = checkin.StreakSnapshot;
                         }
 
                         continue;
                     }
 
                     if (streakForDate.HasValue)
                         break;
 
                     streakForDate = CurrentStreak;
                     break;
                 }
 
                 // Same rule as the weekly case, but grouped by calendar month.
                 if (FrequencyUnit == 3)
                 {
                     if (checkinDate.DatesAreInSameMonth(dateTime))
                     {
                         score++;
                         if (!streakForDate.HasValue)
                         {
                             streakForDate = checkin.StreakSnapshot;
                         }
                     }
                     else
                     {
                         if (streakForDate.HasValue)
                             break;
 
                         streakForDate = CurrentStreak;
                         break;
                     }
                 }
             }
 
             // With no check-in on or before the date, and no earlier check-in that stopped the
             // walk, the streak is 0.
             if (!streakForDate.HasValue)
                 streakForDate = 0;
 
             return (score, streakForDate.Value, checkinsOnDate);
         }
 
         /// <summary>
         /// Copies the editable settings from an edited copy, such as one made by DeepClone.
         /// Scores, streak, check-ins and HabitType are left untouched.
         /// </summary>
         public void UpdateHabit(HabitWrapper newHabit)
         {
             Name = newHabit.Name;
             Icon = newHabit.Icon;
             Trigger = newHabit.Trigger;
             ReminderDays = newHabit.ReminderDays;
             // The list object is shared with newHabit, so sorting it here also reorders
             // newHabit's reminders.
             Reminders = newHabit.Reminders;
             Reminders?.Sort(ReminderTimeWrapper.Compare);
             ReminderMessage = newHabit.ReminderMessage;
             FrequencyUnit = newHabit.FrequencyUnit;
             FrequencyNumber = newHabit.FrequencyNumber;
 
             // Principles are compared by reference. When the principle changes, this habit is
             // moved from the old principle's Habits list to the new one, keeping both sides in
             // step.
             if (MyPrinciple == newHabit.MyPrinciple)
                 return;
 
             MyPrinciple?.Habits.Remove(this);
             newHabit.MyPrinciple?.AddHabit(this);
             MyPrinciple = newHabit.MyPrinciple;
         }
 
         public bool HadUpdateToday => LastUpdatedDate.HasValue &&
                                       LastUpdatedDate.Value == CurrentDate;
 
         /// <summary>
         /// Records one check-in for CurrentDate. The order matters: HadUpdateToday is read before
         /// LastUpdatedDate is set at the end, and the new check-in is added after the streak
         /// update so its snapshot includes the increment.
         /// </summary>
         public void IncrementScore()
         {
             CurrentScore++;
             // TotalCheckins counts days with a check-in, not individual check-ins, so a second
             // check-in on the same day leaves it unchanged.
             if (!HadUpdateToday)
             {
                 TotalCheckins++;
             }
 
             var oldLevel = Level;
             if (ShouldIncrementStreak())
             {
                 CurrentStreak++;
                 Level = AppMechanics.AppMechanics.Instance.habitSettings.GetLevelBasedOnStreak(CurrentStreak).level;
             }
 
             // Extends the milestone cache only if it was already built; otherwise
             // GetLevelUpMilestones rebuilds it later from the check-ins. The new milestone starts
             // at the last milestone's end, or at the creation day if there is none.
             if (oldLevel != Level && levelUps != null)
             {
                 var startDate = levelUps.Count > 0 ? levelUps[levelUps.Count - 1].EndDate :
                     Created.GetDateZeroTime();
                 levelUps.Add(new HabitLevelUpMilestoneWrapper(startDate, CurrentDate.GetDateZeroTime(), Level, this));
             }
 
             Checkins.Add(new HabitCheckWrapper(CurrentDate, CurrentStreak));
 
             LastUpdatedDate = CurrentDate;
         }
 
         /// <summary>
         /// Inserts a check-in for a past date and sets CurrentStreak to newStreak. The new
         /// check-in's snapshot is taken from the latest earlier check-in, or is newStreak if there
         /// is none.
         /// </summary>
         public void CompleteSkippedHabit(DateTime date, int newStreak)
         {
             var relevantCheckins = Checkins.FindAll(m => m.Date < date);
 
             var currentStreak = newStreak;
             var updateFurtherCheckinStreaks = currentStreak != CurrentStreak;
             CurrentStreak = newStreak;
 
             if (!relevantCheckins.IsNullOrEmpty())
             {
                 relevantCheckins.Sort(HabitCheckWrapper.CompareByDate);
                 currentStreak = relevantCheckins[relevantCheckins.Count - 1].StreakSnapshot;
             }
             Checkins.Add(new HabitCheckWrapper(date, currentStreak));
             Checkins.Sort(HabitCheckWrapper.CompareByDate);
 
             // Example: Monday and Wednesday check-ins with snapshot 1, old CurrentStreak 1 and
             // newStreak 2. Tuesday is added with snapshot 1 (copied from Monday), then Tuesday
             // and Wednesday are raised to 2. The raise is always +1, whatever the difference
             // between the old and new streak.
             if (updateFurtherCheckinStreaks)
             {
                 // We need to also update all the checkins afterwards to match +1 streak
                 relevantCheckins = Checkins.FindAll(m => m.Date >= date);
                 foreach (var checkin in relevantCheckins)
                 {
                     checkin.StreakSnapshot += 1;
                 }
             }
         }
 
         /// <summary>
         /// For a daily habit with target 3, only the third check-in of the day raises the streak.
         /// For weekly or monthly with target 2, the first and second do and the third does not.
         /// </summary>
         public bool ShouldIncrementStreak()
         {
             if (FrequencyUnit == HabitTypeDefault)
             {
                 return CurrentScore == FrequencyNumber;
             }
 
             return CurrentScore <= FrequencyNumber;
         }
 
         /// <summary>
         /// Counts only an exact hit on the target; over-achievement is reported by IsOverAchieved
         /// instead.
         /// </summary>
         public bool IsFullyCompleted() => CurrentScore == FrequencyNumber;
 
         public bool IsOverAchieved() => CurrentScore > FrequencyNumber;
 
         /// <summary>
         /// Reaching the target always counts. Below it, a daily habit is not complete, while
         /// weekly and monthly habits count as done today after any check-in today.
         /// </summary>
         public bool IsCompletedForToday()
         {
             if (CurrentScore >= FrequencyNumber)
                 return true;
 
             if (FrequencyUnit == HabitTypeDefault)
                 return false;
 
             return LastUpdatedDate.HasValue && LastUpdatedDate.Value == CurrentDate;
         }
 
         /// <summary>
         /// Makes a copy through a JSON round trip. MyPrinciple and Notes are detached first so
         /// they are not serialized, then restored on this object. The clone shares the same
         /// principle object and has null Notes.
         /// </summary>
         public HabitWrapper DeepClone()
         {
             var currentPrinciple = this.MyPrinciple;
             var currentNotes = this.Notes;
             try
             {
                 this.MyPrinciple = null;
                 this.Notes = null;
                 var serialized = JsonConvert.SerializeObject(this);
                 this.MyPrinciple = currentPrinciple;
                 this.Notes = currentNotes;
                 var clone = JsonConvert.DeserializeObject<HabitWrapper>(serialized);
                 clone.MyPrinciple = currentPrinciple;
 
                 return clone;
             }
             catch (Exception e)
             {
                 this.MyPrinciple = currentPrinciple;
                 this.Notes = currentNotes;
                 AnalyticsTracker.TrackError(e);
                 // On failure, falls back to rebuilding from the message form, which drops
                 // check-ins and notes; the clone keeps the same principle.
                 return new HabitWrapper(this.ToMsg()) { MyPrinciple = currentPrinciple };
             }
         }
 
         /// <summary>
         /// Carries only the editable settings and the current score; check-ins, notes, streak,
         /// level and dates are not included. principleId stays at its default when there is no
         /// principle.
         /// </summary>
         public HabitMsg ToMsg()
         {
             var msg = new HabitMsg()
             {
                 id = Id,
                 icon = Icon,
                 name = Name,
                 frequencyNumber = FrequencyNumber,
                 frequencyUnit = FrequencyUnit,
                 reminderDays = ReminderDays,
                 habitType = HabitType,
                 reminderMessage = ReminderMessage,
                 trigger = Trigger,
             };
 
             if (MyPrinciple != null)
             {
                 msg.principleId = MyPrinciple.Id;
             }
 
             if (Reminders != null)
             {
                 msg.reminders = Reminders.ConvertAll(r => new ReminderTimeMsg()
                 {
                     hour = r.Hours,
                     minutes = r.Minutes,
                 });
             }
             else
             {
                 msg.reminders = new List<ReminderTimeMsg>();
             }
 
             msg.currentScore = this.CurrentScore;
 
             return msg;
         }
 
         /// <summary>
         /// Adds requests to the caller's list without clearing it. Each reminder time gets its own
         /// quota from the habit settings, so the total is the number of reminders times
         /// MaxNumberNotificationsPerHabit. Frequency units other than 1, 2 and 3 schedule nothing.
         /// </summary>
         public void ScheduleReminders(List<NotificationRequest> localNotifications)
         {
             if (Reminders.IsNullOrEmpty())
                 return;
 
             var today = TimeUtil.GetTodayMidnight();
 
             if (FrequencyUnit == HabitTypeDefault)
             {
                 ScheduleDailyNotification(today, localNotifications);
             }
             else if (FrequencyUnit == 2)
             {
                 ScheduleWeeklyNotifications(today, localNotifications);
             }
             else if (FrequencyUnit == 3)
             {
                 ScheduleMonthlyNotifications(today, localNotifications);
             }
         }
 
         /// <summary>
         /// Starts at today's reminder time, or tomorrow's if today is already complete, then steps
         /// one day at a time and keeps only active weekdays. With a quota of 3, active days Monday
         /// and Wednesday, and a completed Monday, the reminders fall on Wednesday, the next Monday
         /// and the next Wednesday.
         /// </summary>
         private void ScheduleDailyNotification(DateTime today, List<NotificationRequest> localNotifications)
         {
             for (var i = 0; i < Reminders.Count; i++)
             {
                 var reminder = Reminders[i];
                 var maxNotificationsPerHabit = AppMechanics.AppMechanics.Instance.habitSettings.MaxNumberNotificationsPerHabit;
                 var endTimeUnspecified =
                     today.ChangeTime(reminder.Hours, reminder.Minutes);
                 var endTimeLocal = endTimeUnspecified;
 
                 if (IsCompletedForToday())
                 {
                     endTimeLocal = endTimeLocal.AddDays(1);
                 }
 
                 // Inactive weekdays are skipped without using quota. With ReminderDays of 0 no
                 // day is active, so nothing is scheduled.
                 while (maxNotificationsPerHabit > 0 && ReminderDays != 0)
                 {
                     if (IsActiveOnDay(endTimeLocal.DayOfWeek))
                     {
                         localNotifications.Add(CreateNotification(endTimeLocal));
                         maxNotificationsPerHabit--;
                     }
 
                     endTimeLocal = endTimeLocal.AddDays(1);
                 }
             }
         }
 
         /// <summary>
         /// Starts today, or next week if the target is hit exactly, then repeats every 2 days
         /// until the quota is used. For example, a quota of 4 gives offsets of 0, 2, 4 and 6 days.
         /// </summary>
         private void ScheduleWeeklyNotifications(DateTime today, List<NotificationRequest> localNotifications)
         {
             for (var i = 0; i < Reminders.Count; i++)
             {
                 var reminder = Reminders[i];
                 var maxNotificationsPerHabit = AppMechanics.AppMechanics.Instance.habitSettings.MaxNumberNotificationsPerHabit;
                 var endTimeUnspecified =
                     today.ChangeTime(reminder.Hours, reminder.Minutes);
                 var endTimeLocal = endTimeUnspecified;
 
                 if (IsFullyCompleted())
                 {
                     endTimeLocal = endTimeLocal.ForwardToNextWeek();
                 }
 
                 while (maxNotificationsPerHabit > 0)
                 {
                     localNotifications.Add(CreateNotification(endTimeLocal));
                     maxNotificationsPerHabit--;
                     endTimeLocal = endTimeLocal.AddDays(2);
                 }
             }
         }
 
         /// <summary>
         /// Starts today, or next month if the target is hit exactly, then repeats every 5 days; a
         /// quota of 4 gives offsets of 0, 5, 10 and 15 days.
         /// </summary>
         private void ScheduleMonthlyNotifications(DateTime today, List<NotificationRequest> localNotifications)
         {
             for (var i = 0; i < Reminders.Count; i++)
             {
                 var reminder = Reminders[i];
                 var maxNotificationsPerHabit = AppMechanics.AppMechanics.Instance.habitSettings.MaxNumberNotificationsPerHabit;
                 var endTimeUnspecified =
                     today.ChangeTime(reminder.Hours, reminder.Minutes);
                 var endTimeLocal = endTimeUnspecified;
 
                 if (IsFullyCompleted())
                 {
                     endTimeLocal = endTimeLocal.ForwardToNextMonth();
                 }
 
                 while (maxNotificationsPerHabit > 0)
                 {
                     localNotifications.Add(CreateNotification(endTimeLocal));
                     maxNotificationsPerHabit--;
                     endTimeLocal = endTimeLocal.AddDays(5);
                 }
             }
         }
 
         /// <summary>
         /// The description prefers the custom reminder message, then the principle title, then a
         /// fixed default.
         /// </summary>
         public NotificationRequest CreateNotification(DateTime dateTime)
         {
             var localNotification = new NotificationRequest
             {
                 Title = NameWithTrigger
             };
 
             if (!string.IsNullOrEmpty(ReminderMessage))
                 localNotification.Description = ReminderMessage;
             else if (MyPrinciple != null && !string.IsNullOrEmpty(MyPrinciple.Title))
                 localNotification.Description = MyPrinciple.Title;
             else
                 localNotification.Description = "Live by your principles!";
 
             localNotification.NotifyTime = dateTime;
             // The id is derived from the habit id and the scheduled time, so two reminders of one
             // habit at different times get different ids.
             localNotification.NotificationId = (Id.ToString() + dateTime.ToString(CultureInfo.InvariantCulture)).GetHashCode();
             localNotification.BadgeNumber = 1;
 
             // Only default-type habits get the category with completion actions; mood and
             // reflect-principle habits get none.
             localNotification.Category = IsDefaultType ? new ActionOptions()
             {
                 CategoryId = NotificationActionCategories.HabitCompleteCategory.CategoryId,
                 Actions = NotificationActionCategories.HabitCompleteCategory.Actions.ConvertAll(a => a.ToActionData()),
             } : null;
 
             localNotification.ImageAttachment = IsMoodHabit ? "notification_mood_habit.png" : HabitUtil.GetRandomNotification();
 
             var currentPrinciple = MyPrinciple;
             // Why? Notifications serialize the entire habit object
             MyPrinciple = null;
 
             // The serialized payload includes this whole habit, which is why MyPrinciple is
             // detached above, together with the server address and auth header name.
             var data = new LocalNotificationSchedulerData
             {
                 habitFrequencyUnit = FrequencyUnit,
                 NotificationType = LocalNotificationScheduler.NotificationType.UserHabit,
                 HabitWrapper = this,
                 ServerAddress = RestService.ServerAddress,
                 HabitKey = RestService.AUTH_HEADER_NAME,
             };
 
             localNotification.ReturningData = LocalNotificationSchedulerData.Serialize(data);
 
             // MyPrinciple is restored only after serialization has finished with the habit.
             MyPrinciple = currentPrinciple;
             return localNotification;
         }
 
         /// <summary>
         /// These values are compared against both HabitType and FrequencyUnit; for FrequencyUnit,
         /// 1 means daily.
         /// </summary>
         public const int HabitTypeDefault = 1;
         public const int HabitTypeMood = 2;
         public const int HabitTypeReflectPrinciple = 3;
     }
 
     /// <summary>
     /// A single completed check-in: its date, the streak at that moment, and the level derived
     /// from that streak.
     /// </summary>
     public class HabitCheckWrapper
     {
         public DateTime Date;
         public int StreakSnapshot;
         public int Level;
 
         public HabitCheckWrapper()
         {
         }
 
         /// <summary>
         /// Only the date and streak snapshot are read from the message; the level is always
         /// recomputed.
         /// </summary>
         public HabitCheckWrapper(HabitCheckMsg habitCheckMsg) :
             this(habitCheckMsg.date.ToDateTime(), habitCheckMsg.streakSnapshot)
         {
         }
 
         public HabitCheckWrapper(DateTime date, int streak)
         {
             Date = date;
             StreakSnapshot = streak;
             // Needs the AppMechanics habit settings to be loaded when the check-in is created.
             Level = AppMechanics.AppMechanics.Instance.habitSettings.GetLevelBasedOnStreak(streak).level;
         }
 
         /// <summary>
         /// Sorts by ascending date, and within the same date puts the higher streak snapshot
         /// first.
         /// </summary>
         public static int CompareByDate(HabitCheckWrapper h1, HabitCheckWrapper h2)
         {
             var dateComparison = h1.Date.CompareTo(h2.Date);
             return dateComparison != 0 ? dateComparison : h2.StreakSnapshot.CompareTo(h1.StreakSnapshot);
         }
     }
 
     /// <summary>
     /// A journal entry covering the span between two level-ups; its creation time is the date the
     /// level was reached.
     /// </summary>
     public class HabitLevelUpMilestoneWrapper : IJournalEntry
     {
         public DateTime EndDate;
         public DateTime StartDate;
         public int Level;
 
         public HabitWrapper owner;
 
         public int GetTotalCheckins()
         {
             // -1 marks the count as not yet computed. The first call caches the owner's count for
             // the span, or 0 if there is no owner.
             if (_totalCheckins == -1)
             {
                 _totalCheckins = owner?.GetTotalCheckinsInTimeframe(StartDate, EndDate) ?? 0;
             }
             return _totalCheckins;
         }
         private int _totalCheckins = -1;
 
         public HabitLevelUpMilestoneWrapper(DateTime startDate, DateTime endDate, int level, HabitWrapper owner)
         {
             StartDate = startDate;
             EndDate = endDate;
             Level = level;
             this.owner = owner;
         }
 
         public DateTime GetTimeCreated()
         {
             return EndDate;
         }
     }
 
     /// <summary>
     /// Snapshot of a habit's progress for one day, week or month, as built by GetScoreForDay.
     /// </summary>
     public struct HabitScoreForTimeFrame
     {
         public int Score;
         public int MaxScore;
         public DateTime Date;
         public int CheckinsOnDate;
         public int FrequencyUnit;
         public int Streak;
 
         public bool IsOverAchievedForToday()
         {
             return Score > MaxScore;
         }
 
         /// <summary>
         /// Mirrors HabitWrapper.IsCompletedForToday: a daily habit must reach MaxScore, while
         /// weekly and monthly habits also count as completed after any check-in on the date.
         /// </summary>
         public bool IsCompletedForTheDay()
         {
             if (FrequencyUnit == HabitWrapper.HabitTypeDefault)
             {
                 return Score >= MaxScore;
             }
 
             return CheckinsOnDate > 0 || Score >= MaxScore;
         }
 
         public HabitSettings.HabitLevel GetHabitLevel()
         {
             return AppMechanics.AppMechanics.Instance.habitSettings.GetLevelBasedOnStreak(Streak);
         }
     }
 
     /// <summary>
     /// A reminder time as sent to and from the server; ToMsg fills it from ReminderTimeWrapper
     /// hours and minutes.
     /// </summary>
     public class ReminderTimeMsg
     {
         public int hour;
         public int minutes;
     }
 
     /// <summary>
     /// Server form of a habit. The wrapper constructor reads the reminders list but not the single
     /// reminderTime field or principleId.
     /// </summary>
     public class HabitMsg
     {
         public long id;
         public long createdTimestamp;
         public string name;
         public string icon;
         public string trigger;
         public int level;
         public int currentStreak;
         public int totalCheckins;
         public long principleId;
         public int frequencyNumber;
         public int frequencyUnit;
         public int reminderDays;
         public int currentScore;
         public int habitType;
         public ReminderTimeMsg reminderTime;
         public string reminderMessage;
         public List<HabitCheckMsg> habitChecks;
         public List<HabitNoteMsg> notes;
         public List<ReminderTimeMsg> reminders;
         public DateMsg lastUpdatedDate;
     }
 }
