/*
 * Keeps a saved record of each subscribed playlist's quotes, with scheduling timestamps, and turns
 * it into quote notifications. The record is one ReminderSetup, read from a JSON text file once by
 * Load and written back by SaveToFile. The sync methods mirror the current playlists into it while
 * reusing existing slots, so their timestamps survive. ScheduleNotifications puts still-pending
 * quotes first in random order, followed by the rest with the least recently shown first. It gives
 * them consecutive times inside the user's daily start–end window, up to a notification budget.
 * Several public methods use reminderSetup without calling Load, so Load must have run before
 * them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Utilities.LocalNotifications;

namespace QuoteTest.Scripts.LocalNotificationScheduler
{
    public class QuoteScheduler
    {
        public static QuoteScheduler Instance = new QuoteScheduler();

        private static readonly List<string> QuoteImageAttachments = new List<string>
        {
            "daily_streak_tree.png"
        };

        /// <summary>
        /// Load reads this name through FilesUtil; SaveToFile writes it under the MyDocuments
        /// folder.
        /// </summary>
        private const string reminderFile = "reminderQuotes.txt";

        /// <summary>
        /// Total notification budget. Quotes get this minus the reflect reminder days when that
        /// feature is on; for example, 52 − 7 = 45.
        /// </summary>
        private const int countOfNotifications = 52;

        private ReminderSetup reminderSetup;

        /// <summary>
        /// Makes Load run its body once, so later changes to the file are not picked up by this
        /// instance.
        /// </summary>
        private bool loaded;

        private QuoteScheduler()
        {
        }

        /// <summary>
        /// Empty text and JSON that deserializes to null both fall back to a fresh, empty setup.
        /// Invalid JSON throws out of Load before `loaded` is set, so a later call tries again.
        /// </summary>
        public void Load()
        {
            if (loaded)
            {
                return;
            }

            string reminderSetupInString = FilesUtil.ReadAllText(reminderFile);

            if (!string.IsNullOrEmpty(reminderSetupInString))
            {
                reminderSetup = JsonConvert.DeserializeObject<ReminderSetup>(reminderSetupInString);
            }
            else
            {
                reminderSetup = new ReminderSetup();
            }

            if (reminderSetup == null)
            {
                reminderSetup = new ReminderSetup();
            }

            loaded = true;
        }

        /// <summary>
        /// Any failure, such as a non-numeric, overflowing or null id, is reported to crash
        /// tracking and gives null. When several playlists hold the id, the first playlist in the
        /// list wins.
        /// </summary>
        public Quote FindQuoteByString(string idAsString)
        {
            try
            {
                long id = long.Parse(idAsString, CultureInfo.InvariantCulture);
                Load();
                for (int i = 0; i < reminderSetup.subscribedPlaylists.Count; i++)
                {
                    QuoteSlot quoteSlot =
                        reminderSetup.subscribedPlaylists[i].quoteSlots.Find(q => q.quote.id == id);

                    if (quoteSlot != null)
                    {
                        return quoteSlot.quote;
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Adds a new entry with fresh slots whose timestamps are both 0; SyncPlaylist calls it
        /// only when no entry with that id exists yet.
        /// </summary>
        public void OnPlaylistSubscribed(PlaylistWrapper playlistWrapper)
        {
            PlaylistEntry playlistEntry = new PlaylistEntry();
            playlistEntry.playlistId = playlistWrapper.Id;
            playlistEntry.quoteSlots = new List<QuoteSlot>();
            for (int i = 0; i < playlistWrapper.Quotes.Count; i++)
            {
                QuoteSlot quoteSlot = new QuoteSlot();
                quoteSlot.quote = playlistWrapper.Quotes[i];
                playlistEntry.quoteSlots.Add(quoteSlot);
            }

            reminderSetup.subscribedPlaylists.Add(playlistEntry);
            SaveToFile();
        }

        /// <summary>
        /// First updates or adds every given playlist without saving. It then drops stored entries
        /// whose id is not in the list, and saves once at the end.
        /// </summary>
        public void SyncSubscribedPlaylists(List<PlaylistWrapper> subscribedPlaylists)
        {
            Load();

            for (int i = 0; i < subscribedPlaylists.Count; i++)
            {
                PlaylistWrapper subscribedPlaylist = subscribedPlaylists[i];
                SyncPlaylist(subscribedPlaylist, false);
            }

            // Walks backwards so removing an entry does not shift an unvisited one into the
            // current index.
            for (int i = reminderSetup.subscribedPlaylists.Count - 1; i >= 0; i--)
            {
                PlaylistEntry alreadySubPlaylist = reminderSetup.subscribedPlaylists[i];

                if (subscribedPlaylists.Find(p => p.Id == alreadySubPlaylist.playlistId) == null)
                {
                    reminderSetup.subscribedPlaylists.Remove(alreadySubPlaylist);
                }
            }

            SaveToFile();
        }

        /// <summary>
        /// Rebuilds the slot list in the playlist's current quote order. Existing slots are matched
        /// by quote id and reused, keeping their timestamps. New quotes get fresh slots, and quotes
        /// no longer in the playlist drop out.
        /// </summary>
        public void SyncPlaylist(PlaylistWrapper playlist, bool saveToFile = true)
        {
            PlaylistEntry playlistEntry = reminderSetup.subscribedPlaylists.Find(p => p.playlistId == playlist.Id);
            if (playlistEntry == null)
            {
                OnPlaylistSubscribed(playlist);
            }
            else
            {
                List<QuoteSlot> newQuotesSlots = new List<QuoteSlot>();
                for (int i = 0; i < playlist.Quotes.Count; i++)
                {
                    Quote playlistQuote = playlist.Quotes[i];
                    QuoteSlot quoteSlot = playlistEntry.quoteSlots.Find(q => q.quote.id == playlistQuote.id);

                    if (quoteSlot == null)
                    {
                        quoteSlot = new QuoteSlot
                        {
                            quote = playlistQuote
                        };
                    }

                    // Only the text of the stored quote is refreshed, and its other stored fields
                    // stay as they were. For a fresh slot the quote is the same object, so nothing
                    // changes.
                    if (quoteSlot.quote.text != playlistQuote.text)
                    {
                        quoteSlot.quote.text = playlistQuote.text;
                    }

                    newQuotesSlots.Add(quoteSlot);
                }

                playlistEntry.quoteSlots = newQuotesSlots;
            }

            if (saveToFile)
            {
                SaveToFile();
            }
        }

        /// <summary>
        /// If no entry matches, Find gives null and Remove(null) leaves the list unchanged; the
        /// file is still saved when requested.
        /// </summary>
        public void OnPlaylistUnsubscribed(PlaylistWrapper playlistWrapper, bool saveToFile = true)
        {
            PlaylistEntry playlistEntry = reminderSetup.subscribedPlaylists.Find(p => p.playlistId == playlistWrapper.Id);
            reminderSetup.subscribedPlaylists.Remove(playlistEntry);

            if (saveToFile)
            {
                SaveToFile();
            }
        }

        /// <summary>
        /// Overwrites the file with the whole setup as JSON. Path.Combine gets a single, already
        /// joined string here.
        /// </summary>
        public void SaveToFile()
        {
            string savePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) +
                                           "/" + reminderFile);
            string serializeObject = JsonConvert.SerializeObject(reminderSetup);
            File.WriteAllText(savePath, serializeObject);
        }

        /// <summary>
        /// Flattens all playlists' slots in playlist order, then sorts them by prevTimestamp, so
        /// never-shown slots (0) come first.
        /// </summary>
        public List<QuoteSlot> GetAllQuotesSorted()
        {
            List<QuoteSlot> quotesSlots = new List<QuoteSlot>();
            for (int i = 0; i < reminderSetup.subscribedPlaylists.Count; i++)
            {
                PlaylistEntry reminderSetupPlaylistEntry = reminderSetup.subscribedPlaylists[i];
                quotesSlots.AddRange(reminderSetupPlaylistEntry.quoteSlots);
            }

            quotesSlots.Sort(QuoteSlot.CompareByPreviousTimestamp);
            return quotesSlots;
        }

        /// <summary>
        /// Does nothing when dynamic settings are missing. Otherwise it sorts the slots into
        /// pending and past groups, moves past scheduled times into prevTimestamp, orders and caps
        /// the slots, and assigns each one a time. It saves the updated timestamps at the end.
        /// </summary>
        public void ScheduleNotifications(List<NotificationRequest> localNotifications)
        {
            if (SettingsModel.Instance.DynamicSettings == null)
            {
                return;
            }

            Load();

            TimeSpan startAt = RemindersModel.Instance.StartAt;
            TimeSpan endAt = RemindersModel.Instance.EndAt;

            DateTime dateTimeStart =
                DateTime.Now.ChangeTime(startAt.Hours, startAt.Minutes);
            DateTime dateTimeEnd =
                DateTime.Now.ChangeTime(endAt.Hours, endAt.Minutes);

            int minutesInStep = TimeUtil.CalculateScheduleStepInMinutes(RemindersModel.Instance.NumOfNotifications, startAt, endAt);

            // Compared against stored timestamps, which UpdateQuoteScheduleTimestamp writes as
            // Unix milliseconds.
            long utcNow = TimeUtil.UtcNow();

            DateTime dateTimeNow = DateTime.Now;
            // The time cursor starts at today's start time and is moved forward in steps of
            // minutesInStep.
            DateTime nextDelay =
                dateTimeNow.ChangeTime(startAt.Hours, startAt.Minutes);

            List<QuoteSlot> quotesSlots = Instance.GetAllQuotesSorted();

            List<QuoteSlot> prevQuotesSlots = new List<QuoteSlot>();
            List<QuoteSlot> nextQuotesSlots = new List<QuoteSlot>();

            // Select quotes to schedule notifications
            for (int i = 0; i < quotesSlots.Count; i++)
            {
                QuoteSlot quoteSlot = quotesSlots[i];
                // A slot goes to nextQuotesSlots only if its next time is not yet past and its
                // previous time is either 0 or in the future. Everything else goes to
                // prevQuotesSlots. Example: a slot with both timestamps at 0 fails `nextTimestamp
                // >= utcNow` and goes to prev.
                if (quoteSlot.prevTimestamp == 0)
                {
                    if (quoteSlot.nextTimestamp >= utcNow)
                    {
                        nextQuotesSlots.Add(quoteSlot);
                    }
                    else
                    {
                        prevQuotesSlots.Add(quoteSlot);
                    }
                }
                else if (quoteSlot.prevTimestamp <= utcNow)
                {
                    prevQuotesSlots.Add(quoteSlot);
                }
                else if (quoteSlot.nextTimestamp <= utcNow)
                {
                    prevQuotesSlots.Add(quoteSlot);
                }
                else
                {
                    nextQuotesSlots.Add(quoteSlot);
                }

                // A scheduled time that has passed becomes the slot's previous show time. This
                // runs after the slot is classified, so it affects only the sort below and later
                // runs.
                if (quoteSlot.nextTimestamp <= utcNow)
                {
                    quoteSlot.prevTimestamp = quoteSlot.nextTimestamp;
                }
            }

            // Shuffle
            nextQuotesSlots.Shuffle();

            // The past group is sorted so the least recently shown quote comes first, and it is
            // appended after the shuffled pending quotes.
            prevQuotesSlots.Sort(QuoteSlot.CompareByPreviousTimestamp);
            nextQuotesSlots.AddRange(prevQuotesSlots);

            int maxCountOfNotificationsForQuotes = countOfNotifications
                                                   - (SettingsModel.Instance.DynamicSettings.ReminderSettings.EnabledYourPrinciplesNotification
                                                       ? SettingsModel.Instance.DynamicSettings.ReminderSettings.ScheduleReflectRemindersForDays
                                                       : 0);
            // A skipped invalid slot still uses up one index, so fewer than the cap may be
            // scheduled.
            for (int i = 0; i < nextQuotesSlots.Count && i < maxCountOfNotificationsForQuotes; i++)
            {
                QuoteSlot quoteSlot = nextQuotesSlots[i];
                if (!IsQuoteSlotValid(quoteSlot))
                {
                    continue;
                }

                Quote quote = quoteSlot.quote;

                // Find next notification time that is after current time
                while (nextDelay.CompareTo(dateTimeNow) < 0)
                {
                    // Steps forward until the cursor is not before now. Example: start 08:00, step
                    // 90 minutes, now 10:15 gives 08:00, 09:30, then 11:00. After this first pass
                    // the cursor is always ahead of now.
                    nextDelay = nextDelay.AddMinutes(minutesInStep);
                }

                // Finished today, so take next time range tomorrow
                if (nextDelay.CompareTo(dateTimeEnd) > 0)
                {
                    // Once the cursor passes today's end time, the window moves one day ahead and
                    // the cursor restarts at its start. Example: end 22:00 and cursor 22:30 gives
                    // tomorrow at 08:00.
                    dateTimeStart = dateTimeStart.AddDays(1);
                    dateTimeEnd = dateTimeEnd.AddDays(1);
                    nextDelay = dateTimeStart.ChangeTime(startAt.Hours, startAt.Minutes);
                }

                NotificationRequest localNotificationRequest =
                    CreateQuoteNotification(quote, nextDelay);

                localNotifications.Add(localNotificationRequest);

                // Records the assigned time as the slot's next timestamp, which the next run uses
                // to classify the slot.
                UpdateQuoteScheduleTimestamp(quoteSlot, nextDelay, utcNow);

                nextDelay = nextDelay.AddMinutes(minutesInStep);
            }

            // Saves the timestamps changed above, so the next run classifies slots from them.
            Instance.SaveToFile();
        }

        private bool IsQuoteSlotValid(QuoteSlot quoteSlot)
        {
            if (quoteSlot == null || quoteSlot.quote?.text == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The id is the hash of the quote text, so identical texts share an id. The title falls
        /// back to "Reflect" when the author is null.
        /// </summary>
        private NotificationRequest CreateQuoteNotification(Quote quote, DateTime nextDelay)
        {
            NotificationRequest localNotificationRequest = new NotificationRequest
            {
                NotificationId = quote.text.GetHashCode(),
                Description = quote.text
            };

            localNotificationRequest.Title = quote.author ?? "Reflect";
            localNotificationRequest.BadgeNumber = 1;
            localNotificationRequest.NotifyTime = nextDelay;

            LocalNotificationSchedulerData localNotificationSchedulerData = new LocalNotificationSchedulerData
            {
                NotificationType = NotificationType.Quote,
                quoteId = quote.id,
            };

            localNotificationRequest.ReturningData =
                LocalNotificationSchedulerData.Serialize(localNotificationSchedulerData);

            return localNotificationRequest;
        }

        /// <summary>
        /// Turns the notification time into Unix milliseconds through DateTimeOffset, the form
        /// ScheduleNotifications compares with utcNow.
        /// </summary>
        private void UpdateQuoteScheduleTimestamp(QuoteSlot quoteSlot, DateTime nextDelay, long now)
        {
            long nowToNextDelay = new DateTimeOffset(nextDelay).ToUnixTimeMilliseconds();
            quoteSlot.nextTimestamp = nowToNextDelay;
        }
    }
}
