/*
 * Shows the user's library: a list of subscribed playlists and a tabbed list holding either a
 * saved compilation, previously subscribed playlists, or search results. Both lists are rebuilt
 * from LibraryModel whenever its ModelUpdated event fires, and the tabbed list is also rebuilt on
 * tab changes. Search text is debounced through a shared CancellationTokenSource that each new
 * search cancels and replaces. The searchInProgress flag keeps tab repopulation from overwriting
 * results until the search text is cleared. Content is laid out at a 414-unit design width and
 * scaled to the real width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using QuoteTest.Components.Playlists;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.TutorialStep;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuoteTest.Components.Navigation
{
	public partial class LibraryPage : ContentPage, RNavigationPage
	{
		/// <summary>
		/// Shared by SearchText and PerformSearch; each new search cancels the previous token, so
		/// only the latest text's results are applied.
		/// </summary>
		CancellationTokenSource _cancellationTokenSource;
		public const int SearchDelayMillis = 500;
		/// <summary>
		/// While true, PopulateTabbedPlaylist returns early, so model updates and tab changes leave
		/// search results in place.
		/// </summary>
		bool searchInProgress;
		GuideToActivePlaylistsTutorial guideToActivePlaylistsTutorial;

		/// <summary>
		/// Any tab other than "Saved" counts as previous, i.e. "Recently Active".
		/// </summary>
		bool IsPreviousSelected => !Tabs.Selected.Equals("Saved");
		/// <summary>
		/// Static and shared by all instances; shown during the debounce wait so stale tab content
		/// disappears at once.
		/// </summary>
		static List<PlaylistWrapper> emptyList = new List<PlaylistWrapper>();

		public LibraryPage()
		{
			InitializeComponent();
			Tabs.OnSelectionChanged += OnTabsSelectionChanged;
			Tabs.DataProvider = new List<string>
			{
				"Saved",
				"Recently Active"
			};
			// Unsubscribed again in the finalizer.
			LibraryModel.Instance.ModelUpdated += UpdateView;
			UpdateView();
			guideToActivePlaylistsTutorial = new GuideToActivePlaylistsTutorial();
		}

		void UpdateView()
		{
			var activeLiked = new ObservableCollection<PlaylistWrapper>(LibraryModel.Instance.Library.SubscribedPlaylists);
			activePlaylistList.ItemsSource = activeLiked;
			PopulateTabbedPlaylist();
			// Covers only the active list; the tabbed list has its own placeholder set in
			// PopulateTabbedPlaylist.
			EmptyListPlaceholder.IsVisible = activeLiked.Count == 0;
		}

		public void OnSelected()
		{
			UserInteractionAnalyticTracking.ScreenOpened(UserInteractionAnalyticTracking.ScreenType.Library);
		}

		public void OnDoubleTap() { }

		void PopulateTabbedPlaylist()
		{
			if (searchInProgress)
				return;

			if (IsPreviousSelected)
			{
				TabbedPlaylists.ItemsSource = LibraryModel.Instance.Library.PrevioslySubscribed;
				EmptyPlaceholderHolder.IsVisible = LibraryModel.Instance.Library.PrevioslySubscribed.IsNullOrEmpty();
				return;
			}
			var savedComplitation = new List<PlaylistWrapper>();

			// This null entry has no PlaylistWrapper binding context, so OnPlaylistClicked treats
			// a tap on it as "create playlist".
			savedComplitation.Add(null);
			savedComplitation.Add(PlaylistsModel.Instance.LikedQuotesPlaylist);
			savedComplitation.Add(LibraryModel.Instance.Library.OwnedQuotes);

			savedComplitation.AddRange(LibraryModel.Instance.Library.SavedPlaylists);
			savedComplitation.AddRange(LibraryModel.Instance.Library.UserPlaylists);

			TabbedPlaylists.ItemsSource = savedComplitation;
			// The saved compilation always holds its three leading entries, so it is never shown
			// as empty.
			EmptyPlaceholderHolder.IsVisible = false;
		}

		void OnTabsSelectionChanged(string selectedTab)
		{
			PopulateTabbedPlaylist();
		}

		async void OnAddActivePlaylistClicked(object obj, EventArgs args)
		{
			UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.AddToActiveFromLibrary);
			AnimationUtils.ButtonClickAnimation(obj as View);
			await PopupManager.PushModalAsync(new AddToActivePlaylistsMenu(wrapper =>
			{
				UpdateView();
			}));
		}

		async void OnSearchTextChanged(object obj, EventArgs args)
		{
			await SearchText(SearchBarEntry.Text);
		}

		async void OnPlaylistClicked(object obj, EventArgs args)
		{
			// The leading null item of the saved compilation falls to the else branch.
			if ((obj as View).BindingContext is PlaylistWrapper wrapper)
			{
				UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.OpenPlaylistFromLibrary);
				await PlaylistUtil.OpenPopup(wrapper);
			}
			else
			{
				UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.CreatePlaylistFromLibrary);
				if (!UserModel.Instance.IsCreatingPlaylistUnlocked)
				{
					GoPremiumReasonsExtensions.GoPremiumHelper.ClickedLockedContent(GoPremiumReasons.CreatePlaylist);
					return;
				}
				await PopupManager.PushModalAsync(new EditPlaylistPopup(null));
			}
		}

		async Task SearchText(string text)
		{
			// Whitespace-only text or text equal to the placeholder counts as cleared. The flag is
			// reset before repopulating, because PopulateTabbedPlaylist returns early while it is
			// set.
			if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text) || text.Equals(SearchBarEntry.Placeholder))
			{
				Tabs.IsVisible = true;
				searchInProgress = false;
				PopulateTabbedPlaylist();
				_cancellationTokenSource?.Cancel();
				return;
			}
			await PerformSearch(text);
		}

		async Task PerformSearch(string text)
		{
			_cancellationTokenSource?.Cancel();
			_cancellationTokenSource = new CancellationTokenSource();
			var cancellationToken = _cancellationTokenSource.Token;

			Tabs.IsVisible = false;
			searchInProgress = true;
			EmptyPlaceholderHolder.IsVisible = false;
			TabbedPlaylists.ItemsSource = emptyList;

			try
			{
				// Typing "a" then "b" within 500 ms cancels the "a" search here. Task.Delay then
				// throws OperationCanceledException, which the empty catch swallows.
				await Task.Delay(SearchDelayMillis, cancellationToken); // debounce
				if (cancellationToken.IsCancellationRequested) return;

				var filteredPlaylists = LibraryModel.Instance.SearchPlaylists(text);
				// Checked again after the search, so a clear or newer search that arrived
				// meanwhile wins.
				if (cancellationToken.IsCancellationRequested) return;

				UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.TextInput, UserInteractionAnalyticTracking.InteractiveElement.SearchPlaylistsInLibrary);
				TabbedPlaylists.ItemsSource = filteredPlaylists;
				Tabs.IsVisible = false;
				searchInProgress = true;
			}
			catch (OperationCanceledException)
			{
			}
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// If the width is 828, the scale is 2: children are laid out at width 414 and half the
			// height, and MainContent is then drawn twice as large.
			float originalWidth = 414;
			var scaleFactor = width / originalWidth;
			// Falls back to a scale of 1 for a zero or negative width, which also avoids dividing
			// the height by zero.
			if (scaleFactor <= 0) scaleFactor = 1;
			base.LayoutChildren(x, y, originalWidth, height / scaleFactor);

			MainContent.Scale = scaleFactor;
			// Called on every layout pass, not just the first one.
			guideToActivePlaylistsTutorial.Start();
		}

		~LibraryPage()
		{
			// Detaches from the singleton model's event and the tabs' event before the tutorial is
			// disposed.
			LibraryModel.Instance.ModelUpdated -= UpdateView;
			Tabs.OnSelectionChanged -= OnTabsSelectionChanged;
			if (guideToActivePlaylistsTutorial != null)
				guideToActivePlaylistsTutorial.Dispose();
		}
	}
}
