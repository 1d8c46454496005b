/*
 * Keeps a saved list of subscribed playlists, each holding quote slots with timestamps, and turns
 * that list into batches of timed local notifications. Load must run before the setup is touched.
 * Find, the sync methods and ScheduleNotifications call it themselves, while subscribe,
 * unsubscribe and sorting rely on an earlier call. A playlist change rebuilds its slots but keeps
 * the timestamps of quotes that remain, and SaveToFile writes the whole setup as JSON.
 * ScheduleNotifications puts pending slots first, spreads them evenly over the daily window,
 * records each chosen time on its slot, and then adds a prompt asking the user to reopen the app.
 */
using Newtonsoft.Json;
using Plugin.LocalNotification;
using QuoteTest.Scripts.Managers;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Stormlion.ImageCropper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace QuoteTest.Scripts
{
	public class QuoteScheduler
	{
		private const string reminderFile = "reminderQuotes.txt";
		public static QuoteScheduler Instance = new QuoteScheduler();
		/// <summary>
		/// Limits how many slots one ScheduleNotifications call looks at; invalid slots also count
		/// toward this limit.
		/// </summary>
		const int countOfNotifications = 62;

		ReminderSetup reminderSetup;
		/// <summary>
		/// Once this is set, Load returns at once, so the file is read only on the first call and
		/// later in-memory changes are not overwritten.
		/// </summary>
		bool loaded;

		private QuoteScheduler()
		{
		}

		public void Load()
		{
			if (loaded)
				return;

			string json = FilesUtil.ReadAllText(reminderFile);
			if (!string.IsNullOrEmpty(json))
				reminderSetup = JsonConvert.DeserializeObject<ReminderSetup>(json);
			else
				reminderSetup = new ReminderSetup();

			loaded = true;
		}

        /// <summary>
        /// Parses the id carried in a notification's ReturningData and returns the quote of the
        /// first slot with that id, searching playlists in stored order. A bad number or any other
        /// exception is reported to App Center and gives null, as does a missing match.
        /// </summary>
        public Quote FindQuoteByString(string idAsString)
        {
			try
			{
                long id = long.Parse(idAsString);
			    Load();
				for (int i = 0; i < reminderSetup.subscribedPlaylists.Count; i++)
				{
					PlaylistEntry playlistEntry = reminderSetup.subscribedPlaylists[i];
					var quoteSlot = playlistEntry.quoteSlots.Find(q => q.quote.id == id);
                    if (quoteSlot != null)
                        return quoteSlot.quote;
                }

			    return null;
			}
			catch (Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
				return null;
			}
        }

		/// <summary>
		/// Appends a new entry with one zero-timestamp slot per quote, in playlist order, without
		/// checking for an entry that already has the same id, then saves.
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

		public void SyncSubscribedPlaylists(List<PlaylistWrapper> subscribedPlaylists)
        {
			Load();

			for (int i = 0; i < subscribedPlaylists.Count; i++)
			{
				PlaylistWrapper playlistWrapper = subscribedPlaylists[i];
				SyncPlaylist(playlistWrapper, false);
			}

			// Walks backward so that removing an entry does not shift the next one to be checked;
			// entries whose id is not in the given list are dropped.
			for (int i = reminderSetup.subscribedPlaylists.Count - 1; i >= 0; i--)
			{
				PlaylistEntry alreadySubPlaylist = reminderSetup.subscribedPlaylists[i];
				var playlistWrapper = subscribedPlaylists.Find(p => p.Id == alreadySubPlaylist.playlistId);
				if (playlistWrapper == null)
				{
					reminderSetup.subscribedPlaylists.Remove(alreadySubPlaylist);
				}
			}

			// One save covers every update, since SyncPlaylist is told not to save; new playlists
			// are still saved inside OnPlaylistSubscribed.
			SaveToFile();
		}

		/// <summary>
		/// Rebuilds the entry's slots in the playlist's current order. Quotes that remain reuse
		/// their slots, so their timestamps survive; new quotes get fresh slots, and removed quotes
		/// are dropped. An unknown playlist goes through OnPlaylistSubscribed, which saves even
		/// when saveToFile is false.
		/// </summary>
		public void SyncPlaylist(PlaylistWrapper playlist, bool saveToFile = true)
		{
			PlaylistEntry entry = reminderSetup.subscribedPlaylists.Find(p => p.playlistId == playlist.Id);
			if (entry == null)
			{
				OnPlaylistSubscribed(playlist);
			}
			else
			{
				List<QuoteSlot> newQuoteSlot = new List<QuoteSlot>();
				for (int i = 0; i < playlist.Quotes.Count; i++)
				{
					var playlistQuote = playlist.Quotes[i];
					var quoteSlot = entry.quoteSlots.Find(q => q.quote.id == playlistQuote.id);
					if (quoteSlot == null)
					{
						quoteSlot = new QuoteSlot()
						{
							quote = playlistQuote
						};
                    }

					// Only the text is refreshed on a reused slot; a new slot already holds the
					// playlist's own quote object, so this never fires for it.
					if (quoteSlot.quote.text != playlistQuote.text)
					{
						quoteSlot.quote.text = playlistQuote.text;
					}

					newQuoteSlot.Add(quoteSlot);
				}

				entry.quoteSlots = newQuoteSlot;
			}

			if (saveToFile)
				SaveToFile();
		}

		public void OnPlaylistUnsubscribed(PlaylistWrapper playlistWrapper, bool saveToFile = true)
        {
			// If no entry matches, Find returns null, Remove finds nothing, and the list is left
			// unchanged.
			PlaylistEntry playlistEntry = reminderSetup.subscribedPlaylists.Find(p => p.playlistId == playlistWrapper.Id);
			reminderSetup.subscribedPlaylists.Remove(playlistEntry);

			if (saveToFile)
				SaveToFile();
		}

		public void SaveToFile()
		{
			string localPlaylistFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + reminderFile);
			var json = JsonConvert.SerializeObject(reminderSetup);
			File.WriteAllText(localPlaylistFile, json);
		}

		public List<QuoteSlot> GetAllQuotesSorted()
        {
			List<QuoteSlot> allQuotes = new List<QuoteSlot>();

			for (int i = 0; i < reminderSetup.subscribedPlaylists.Count; i++)
			{
				PlaylistEntry playlistEntry = reminderSetup.subscribedPlaylists[i];
				allQuotes.AddRange(playlistEntry.quoteSlots);
			}

			// Sorts ascending by prevTimestamp, so never-shown slots (0) come first, followed by
			// the longest-unshown ones.
			allQuotes.Sort(QuoteSlot.CompareByPreviousTimestamp);

			return allQuotes;
		}

		public void ScheduleNotifications()
		{
			Load();

			TimeSpan startAt = RemindersModel.Instance.StartAt;
			TimeSpan endAt = RemindersModel.Instance.EndAt;
			DateTime startAtToday = DateTime.Now.ChangeTime(startAt.Hours, startAt.Minutes, 0, 0);
			DateTime endAtToday = DateTime.Now.ChangeTime(endAt.Hours, endAt.Minutes, 0, 0);

			int offsetMinutes = CalculateScheduleStepInMinutes(RemindersModel.Instance.NumOfNotifications, startAt, endAt);

			long now = TimeUtil.UtcNow();
			DateTime nowDateTime = DateTime.Now;
			DateTime nextDelay = nowDateTime.ChangeTime(startAt.Hours, startAt.Minutes, 0, 0);

			List<QuoteSlot> allQuotes = Instance.GetAllQuotesSorted();

			List<QuoteSlot> previouslyNotifiedQuotes = new List<QuoteSlot>();
			List<QuoteSlot> notNotifiedQuotes = new List<QuoteSlot>();

			for (int i = 0; i < allQuotes.Count; i++)
			{
				QuoteSlot quoteSlot = allQuotes[i];
				// A slot whose time is still in the future goes to notNotifiedQuotes, unless it
				// already has a prevTimestamp in the past. A slot whose time has passed goes to
				// previouslyNotifiedQuotes. A fresh slot with both stamps at 0 takes the third
				// branch, since 0 <= now for any positive now.
				if (quoteSlot.prevTimestamp == 0 && quoteSlot.nextTimestamp >= now)
				{
					notNotifiedQuotes.Add(quoteSlot);
				}
				else if (quoteSlot.prevTimestamp != 0 && quoteSlot.prevTimestamp <= now)
				{
					previouslyNotifiedQuotes.Add(quoteSlot);
				}
				else if (quoteSlot.nextTimestamp <= now)
				{
					previouslyNotifiedQuotes.Add(quoteSlot);
				}
				else
				{
					notNotifiedQuotes.Add(quoteSlot);
				}

				// A passed time becomes the previous time, which the sort below and later calls
				// use to rank how recently a slot was shown.
				if (quoteSlot.nextTimestamp <= now)
                    quoteSlot.prevTimestamp = quoteSlot.nextTimestamp;
			}

			// Pending slots come first in random order, then the rest from oldest prevTimestamp,
			// so fresh slots at 0 lead that second group.
			notNotifiedQuotes.Shuffle();
			previouslyNotifiedQuotes.Sort(QuoteSlot.CompareByPreviousTimestamp);

			for (int i = 0; i < previouslyNotifiedQuotes.Count; i++)
			{
				notNotifiedQuotes.Add(previouslyNotifiedQuotes[i]);
			}

			var notificationService = DependencyService.Get<ILocalNotificationService>();
			for (int i = 0; i < notNotifiedQuotes.Count && i < countOfNotifications; i++)
			{
				QuoteSlot quoteSlot = notNotifiedQuotes[i];

				if (IsQuoteSlotValid(quoteSlot))
				{
					Quote quote = quoteSlot.quote;

					// Steps forward to the first slot time at or after now. For example, a window
					// of 9:00 to 21:00 with a 180-minute step and now at 13:10 gives 15:00.
					while (nextDelay.CompareTo(nowDateTime) < 0)
					{
						nextDelay = nextDelay.AddMinutes(offsetMinutes);
					}

					// A time past today's end moves the window to the next day and restarts at its
					// start; the slots that follow continue from there.
					if (nextDelay.CompareTo(endAtToday) > 0)
					{
						startAtToday = startAtToday.AddDays(1);
						endAtToday = endAtToday.AddDays(1);
						nextDelay = startAtToday.ChangeTime(startAt.Hours, startAt.Minutes, 0, 0);
                    }

					var notification = CreateQuoteNotification(quote, nextDelay);
					notificationService.Show(notification);
					UpdateQuoteScheduleTimestamp(quoteSlot, nextDelay, now);

					nextDelay = nextDelay.AddMinutes(offsetMinutes);
				}
			}

			// The loop has already moved one step past the last scheduled quote, so this prompt
			// lands two steps after it.
			nextDelay = nextDelay.AddMinutes(offsetMinutes);
			var noMoreQuotesNotification = CreateNotificationForNoMoreQuotes(nextDelay);
			notificationService.Show(noMoreQuotesNotification);

			// Saves the updated timestamps so that the next call can sort the slots again.
			Instance.SaveToFile();
		}

        private bool IsQuoteSlotValid(QuoteSlot quoteSlot)
        {
            if (quoteSlot == null)
            {
                return false;
            }

            if (quoteSlot.quote == null)
            {
                return false;
            }

            if (quoteSlot.quote.text == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With one or fewer notifications per day the step is a full day (1440 minutes). Otherwise
        /// the window is split into count minus one gaps: 9:00 to 21:00 with 5 per day gives 720 /
        /// 4 = 180. An end at or before the start wraps past midnight: 22:00 to 6:00 gives -960 +
        /// 1440 = 480. Integer division truncates, so 720 / 7 = 102.
        /// </summary>
        private int CalculateScheduleStepInMinutes(int numberOfNotificationsPerDay, TimeSpan startAt, TimeSpan endAt)
        {
            int offsetMinutes = 1440;

            if (numberOfNotificationsPerDay > 1)
            {
                int windowMinutes = endAt.Hours * 60 + endAt.Minutes - (startAt.Hours * 60 + startAt.Minutes);
                if (windowMinutes <= 0)
                    windowMinutes += 1440;
                offsetMinutes = windowMinutes / (numberOfNotificationsPerDay - 1);
            }

            return offsetMinutes;
        }

        /// <summary>
        /// FindQuoteByString parses the quote id stored in ReturningData. The title falls back to a
        /// fixed label when there is no author, and the notification id comes from the hash of the
        /// text.
        /// </summary>
        private Plugin.LocalNotification.LocalNotification CreateQuoteNotification(Quote quote, DateTime nextDelay)
        {
            var notification = new Plugin.LocalNotification.LocalNotification
            {
                NotificationId = quote.text.GetHashCode(),
                Description = quote.text,
                Title = quote.author ?? "Reflect",
                BadgeNumber = 1,
                ReturningData = quote.id.ToString(),
                NotifyTime = nextDelay
            };

            return notification;
        }

        private Plugin.LocalNotification.LocalNotification CreateNotificationForNoMoreQuotes(DateTime nextDelay)
        {
            var notification = new Plugin.LocalNotification.LocalNotification
		    {
			    NotificationId = -1389,
			    BadgeNumber = 1,
			    Title = "⚠\uFE0F Please open the app ⚠\uFE0F",
			    Description = "Click here to schedule more quotes.",
			    ReturningData = "Notification For Schedule more notifications",
			    NotifyTime = nextDelay
		    };

			return notification;
        }

        /// <summary>
        /// Stores the scheduled time in nextTimestamp as Unix milliseconds.
        /// </summary>
        private void UpdateQuoteScheduleTimestamp(QuoteSlot quoteSlot, DateTime nextDelay, long now)
        {
            long nextTimestamp = new System.DateTimeOffset(nextDelay).ToUnixTimeMilliseconds();
            quoteSlot.nextTimestamp = nextTimestamp;
        }
    }

	/// <summary>
	/// Holds one quote from a subscribed playlist. nextTimestamp is the last notification time
	/// assigned to it, and prevTimestamp is the last such time found already passed; 0 means none.
	/// </summary>
	public class QuoteSlot
	{
		public Quote quote;
		public long nextTimestamp;
		public long prevTimestamp;

		public static int CompareByPreviousTimestamp(QuoteSlot q1, QuoteSlot q2)
		{
			return q1.prevTimestamp.CompareTo(q2.prevTimestamp);
		}
	}

	public class PlaylistEntry
	{
		public long playlistId;
		public List<QuoteSlot> quoteSlots;
	}

	public class ReminderSetup
	{
		/// <summary>
		/// Starts empty, so a setup created when no file exists can be used at once.
		/// </summary>
		public List<PlaylistEntry> subscribedPlaylists = new List<PlaylistEntry>();
	}
}
