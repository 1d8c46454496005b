/*
 * Records popup, screen and interaction analytics events, keeping a static stack of open popup
 * type names that every event carries. PopupOpened pushes a page's class name, RemovePopup drops
 * the last matching name and PopupClosed pops the newest one, so opens and closes must be paired
 * for the stack to stay accurate. Each event's parameter dictionary is extended by
 * AddOpenPopupsParam with a JSON-style snapshot of the stack, then passed to
 * AnalyticsTracker.SendEvent.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using Rg.Plugins.Popup.Pages;

namespace QuoteTest.Scripts.Utilities.Analytics
{
	public static class UserInteractionAnalyticTracking
	{
		public enum ScreenType
		{
			Home,
			Search,
			Library,
			Login,
			None,
		}

		public enum Type
		{
			Tap,
			DoubleTap,
			Swipe,
			TextInput,
		}

		public enum InteractiveElement
		{
			IncreaseNumOfNotifications,
			DecreaseNumOfNotifications,
			Logut,
			IncreaseNotificationStartTime,
			DecreaseNotificationStartTime,
			IncreaseNotificationEndTime,
			DecreaseNotificationEndTime,
			QuoteAuthor,
			ShareQuote,
			TrendingSearchRenderer,
			Playlist,
			BookOfTheWeek,
			DailyMixPlaylist,
			ActivePlaylist,
			LikedPlaylist,
			None,
			NextButtonSelectTopicsPage,
			NextButtonEnterUsernamePage,
			TopicsRenderer,
			EnterUsernameEntry,
			SettingsButton,
			SwitchTheme,
			BackButton,
			SwipeCategoryLeft,
			SwipeCategoryRight,
			SearchByTagButton,
			SearchByAuthorButton,
			SwipeQuoteRight,
			SwipeQuoteLeft,
			ScrollQuoteUp,
			ScrollQuoteDown,
			SubscribeButton,
			LikeQuote,
			ReportQuote,
			HomePageNavigation,
			SearchPageNavigation,
			SearchTopic,
			GoPremiumFooterButton,
			GoPremiumToastButton,
			AddQuoteText,
			AddQuoteCamera,
			AddQuoteGallery,
			AddToActiveButton,
			AddToActiveFromLibrary,
			SearchPlaylistsInLibrary,
			CreatePlaylistFromLibrary,
			OpenPlaylistFromLibrary,
			ChangedTabInLibrary,
			EditedQuote,
			CreatedQuote,
			SecureAccount,
			IAlreadyHaveAccount,
			ClaimedGift,
			ThankYouPopupOk,
			PlaylistSelectForActiveInLibrary,
			CreatePlaylistToAddQuote,
			CancelAddToPlaylistMenu,
			SelectedAddQuoteToPlaylist,
			EditPlaylistBtnAction,
			SubscribePlaylistMenu,
			CancelPlaylistMenu,
			DeletePlaylistMenu,
			EditPlaylistMenu,
			SavePlaylistMenu,
			ArtistRadioPlaylistMenu,
			ChangedBackgroundShareQuote,
			ShareImage,
			ShareQuoteTextClicked,
			ShareQuoteImageClicked,
			MoreOptionsQuote,
			ExpandQuote,
			AddToPlaylistQuoteMenu,
			CancelButtonQuoteMenu,
			SwipeQuoteMenu,
			LikeQuoteMenu,
			ShareQuoteMenu,
			RadioQuoteMenu,
			RemoveQuoteMenu,
			EditQuoteMenu,
			DeleteQuoteMenu,
			ChangedTabInSearch,
			ScrollSearchTopicUp,
			ScrollSearchTopicDown,
			ScrollSearchAuthorsUp,
			ScrollSearchAuthorsDown,
			ScrollSearchBooksUp,
			ScrollSearchBooksDown,
		}

		/// <summary>
		/// Shared by all methods as a stack ordered oldest to newest; duplicates are allowed, so
		/// the same popup type may appear more than once.
		/// </summary>
		private static List<string> openPopups = new List<string>();

		public static void RemovePopup(PopupPage page)
		{
			try
			{
				var popupName = page.GetType().Name;
				// Removes the most recent occurrence of this name, not necessarily the top of the
				// stack; if the name is absent, LastIndexOf yields -1, RemoveAt throws, and the
				// empty catch drops the event.
				openPopups.RemoveAt(openPopups.LastIndexOf(popupName));

				var eventParams = new Dictionary<string, object>
				{
					{"popup", popupName },
				};
				AddOpenPopupsParam(ref eventParams);
				AnalyticsTracker.SendEvent("PopupClosed", eventParams);
			}
			catch (Exception exception)
			{}
		}

		/// <summary>
		/// Builds the snapshot by string concatenation: stack ["A","B"] gives {"popups": ["A",
		/// "B"]}, and an empty stack gives {"popups": []}.
		/// </summary>
		private static void AddOpenPopupsParam(ref Dictionary<string, object> eventParams)
		{
			var popupsString = "{\"popups\": [";
			foreach (var popup in openPopups)
			{
				popupsString += "\"" + popup + "\", ";
			}

			// This is true only once at least one name was appended, so the trailing ", " is cut
			// only then.
			if (popupsString.Contains(","))
			{
				popupsString = popupsString.Substring(0, popupsString.Length - 2);
			}

			popupsString += "]}";

			eventParams.Add("openPopups", popupsString);

		}

		public static void PopupOpened(PopupPage page)
		{
			try
			{
				var popupName = page.GetType().Name;
				// The name is pushed before the event is built, so the snapshot already lists this
				// popup.
				openPopups.Add(popupName);

				var eventParams = new Dictionary<string, object>
				{
					{"popup", popupName },
				};
				AddOpenPopupsParam(ref eventParams);

				AnalyticsTracker.SendEvent("PopupOpened", eventParams);
			}
			catch (Exception exception)
			{}
		}

		public static void PopupClosed()
		{
			try
			{
				// Pops the newest entry whichever popup actually closed; on an empty stack the
				// index is -1, the indexer throws, and nothing is sent.
				var popupName = openPopups[openPopups.Count - 1];
				openPopups.RemoveAt(openPopups.Count - 1);

				var eventParams = new Dictionary<string, object>()
				{
					{"popup", popupName},
				};
				// The snapshot is taken after removal, so it excludes the closed popup.
				AddOpenPopupsParam(ref eventParams);

				AnalyticsTracker.SendEvent("PopupClosed", eventParams);
			}
			catch (Exception exception)
			{}
		}

		/// <summary>
		/// There is no try here, so anything thrown by AddOpenPopupsParam or SendEvent reaches the
		/// caller.
		/// </summary>
		public static void ScreenOpened(ScreenType screen)
		{
			var eventParams = new Dictionary<string, object>
			{
				{"screen", screen.ToString()},
			};
			AddOpenPopupsParam(ref eventParams);

			AnalyticsTracker.SendEvent("ScreenOpened", eventParams);
		}

		public static void TrackBigPlaylistClicked(PlaylistWrapper playlist)
		{
			// Any playlist type other than DailyMix or LikedPlaylist is reported as None.
			InteractiveElement playlistElement = InteractiveElement.None;

			if (playlist.Type == PlaylistType.DailyMix)
			{
				playlistElement = InteractiveElement.DailyMixPlaylist;
			}

			if (playlist.Type == PlaylistType.LikedPlaylist)
			{
				playlistElement = InteractiveElement.LikedPlaylist;
			}

			TrackInteraction(Type.Tap, playlistElement);
		}

		public static void TrackInteraction(Type type, InteractiveElement element)
		{
			try
			{
				var eventParams = new Dictionary<string, object>
				{
					{"type", type.ToString()},
					{"element", element.ToString()},
				};
				AddOpenPopupsParam(ref eventParams);

				AnalyticsTracker.SendEvent("UserInteraction", eventParams);
			}
			catch (Exception exception)
			{
				// Unlike the popup methods, which drop failures silently, this method reports them
				// with a null second argument.
				AnalyticsTracker.TrackError(exception, null);
			}
			
		}
	}
}
