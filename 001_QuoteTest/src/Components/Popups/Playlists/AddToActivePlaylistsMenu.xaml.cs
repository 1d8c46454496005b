/*
 * Shows a popup where the user picks a playlist to subscribe to as active. The constructor starts
 * a loading animation and wraps UpdateAddToActivePlaylistViews in a TaskLoaderNotifier, which is
 * handed to MainContent. That method builds three titled horizontal sections (saved, recommended
 * from the server, recently active), sets them as Lst's items and then ends the animation. Tapping
 * a playlist tries to subscribe it and closes the popup only on success. LayoutChildren scales the
 * content from a fixed design width to the real width.
 */
using PanCardView.Controls;
using QuoteTest.Components.Playlists;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Messages.WisdomsCorner;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.WisdomsCorner;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Rg.Plugins.Popup.Pages;
using Sharpnado.Presentation.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PlaylistType = QuoteTest.Scripts.Messages.Playlists.PlaylistType;

namespace QuoteTest.Components.Popups.Playlists {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class AddToActivePlaylistsMenu : PopupPage {
    private readonly Action<PlaylistWrapper>  callback;
    public           object                   IndicatorUtil { get; private set; }
    public           TaskLoaderNotifier       LoaderTask    { get; private set; }

    public AddToActivePlaylistsMenu() {
      InitializeComponent();
      StartLoadingAnimation();
      LoaderTask = new TaskLoaderNotifier(UpdateAddToActivePlaylistViews);

      Content.BindingContext = this;
      MainContent.TaskLoaderNotifier = LoaderTask;
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the animation and loader are set up before the
    /// callback is stored.
    /// </summary>
    public AddToActivePlaylistsMenu(Action<PlaylistWrapper> callback) : this() {
      this.callback = callback;
    }

    private async Task UpdateAddToActivePlaylistViews() {
      // The indicator is fetched up front but only positioned and added to Lst after the list
      // items are set.
      IndicatorsControl indicator = IndicatorControlUtil.Get();

      //
      // Saved Playlists
      //
      List<PlaylistWrapper> likedAndSaved = new List<PlaylistWrapper>();
      // The liked and owned playlists are only added when they hold quotes, while saved and user
      // playlists are added as they are and filtered for subscription afterwards.
      if (!PlaylistsModel.Instance.LikedQuotesPlaylist.Quotes.IsNullOrEmpty()) {
        likedAndSaved.Add(PlaylistsModel.Instance.LikedQuotesPlaylist);
      }
      if (!LibraryModel.Instance.Library.OwnedQuotes.Quotes.IsNullOrEmpty()) {
        likedAndSaved.Add(LibraryModel.Instance.Library.OwnedQuotes);
      }
      likedAndSaved.AddRange(LibraryModel.Instance.Library.SavedPlaylists);
      likedAndSaved.AddRange(LibraryModel.Instance.Library.UserPlaylists);

      // Remove playlists user is subscribed to
      likedAndSaved.RemoveAll(list => list.IsSubscribed);

      //
      // Recommended Playlists
      //
      List<PlaylistWrapper> recommended = new List<PlaylistWrapper>();
      // The request and the 600 ms delay run together, so the sections appear no sooner than 600
      // ms even when the response is faster.
      Task<GetRecommendedPlaylistForActiveResponse> recommendedPlaylistTask = WisdomCornerModel.Instance.GetRecommendedPlaylistsForActive();
      Task delayTask = Task.Delay(600); // Just to fight the shitty animation
      await Task.WhenAll(recommendedPlaylistTask, delayTask);

      // Reading Result does not block here because WhenAll has already completed the task.
      GetRecommendedPlaylistForActiveResponse wisdoms = recommendedPlaylistTask.Result;

      List<PlaylistWrapper> previouslyActive = new List<PlaylistWrapper>();
      // A null response leaves both recommended and previously active empty, so only their
      // placeholders or titles show.
      if (wisdoms != null) {
        if (wisdoms.playlists != null) {
          recommended.AddRange(wisdoms.playlists.Select(PlaylistWrapper.GetWrapper).ToList());
        }
        if (wisdoms.previouslyActive != null) {
          previouslyActive.AddRange(wisdoms.previouslyActive.Select(PlaylistWrapper.GetWrapper).ToList());
        }
      }

      // Remove playlists that are subscribed to OR empty OR own/liked OR not subscribable
      recommended.RemoveAll(list => list.IsSubscribed
          || list.Quotes.IsNullOrEmpty()
          || list.Type == PlaylistType.OwnQuotes
          || list.Type == PlaylistType.LikedPlaylist
          || !list.IsSubscribable);
      // Unlike recommended, this filter keeps own-quote and liked playlists.
      previouslyActive.RemoveAll(list => list.IsSubscribed || list.Quotes.IsNullOrEmpty() || !list.IsSubscribable);

      // Move locked playlists to the back
      recommended.Sort((p1, p2) => p1.IsLocked.CompareTo(p2.IsLocked));

      // The cap is taken after sorting so unlocked playlists fill the slots first: 14 entries with
      // 5 locked keep all 9 unlocked plus 1 locked.
      recommended = recommended.GetRange(0, Math.Min(recommended.Count, 10));

      HorizontalPlaylistsWithTitle.Data saved = new HorizontalPlaylistsWithTitle.Data {
          Title            = "Saved Playlists",
          playlists        = likedAndSaved,
          EmptyPlaceholder = "You do not have any of your quotes with playlists. " +
                             "Like wisdoms, add them manually or create playlists with some carefully chosen wisdoms."
      };
      HorizontalPlaylistsWithTitle.Data active = new HorizontalPlaylistsWithTitle.Data {
          Title            = "Recently Active",
          playlists        = previouslyActive,
          EmptyPlaceholder = "When you remove the playlist from the Active list it will appear here."
      };
      HorizontalPlaylistsWithTitle.Data recommendedData = new HorizontalPlaylistsWithTitle.Data {
          Title     = "Recommended Playlists",
          playlists = recommended
      };

      List<HorizontalPlaylistsWithTitle.Data> items = new List<HorizontalPlaylistsWithTitle.Data>(3);
      // With no saved playlists, recommended goes first so an empty placeholder is not the first
      // section, and recently active always comes last.
      if (saved.playlists.Count > 0) {
        items.Add(saved);
        items.Add(recommendedData);
      } else {
        items.Add(recommendedData);
        items.Add(saved);
      }
      items.Add(active);
      Lst.ItemsSource = items;

      AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
      AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.PositionProportional);
      Lst.Children.Add(indicator);

      EndLoadingAnimation();
    }

    /// <summary>
    /// The tapped view's BindingContext carries the playlist, and a view without one just closes
    /// the top popup.
    /// </summary>
    private async void OnPlaylistClicked(object obj, EventArgs args) {
      UserInteractionAnalyticTracking.TrackInteraction(
          UserInteractionAnalyticTracking.Type.Tap,
          UserInteractionAnalyticTracking.InteractiveElement.PlaylistSelectForActiveInLibrary);
      PlaylistWrapper playlist = (obj as View).BindingContext as PlaylistWrapper;
      if (playlist == null) {
        await PopupManager.PopModalAsync();
        return;
      }

      // On a failed subscribe the popup stays open so another playlist can be picked.
      bool result = await PlaylistUtil.TrySubscribePlaylist(playlist);
      if (result) {
        await PopupManager.RemovePageAsync(this);
      }
    }

    /// <summary>
    /// Records the close for analytics before the base class handles the background tap.
    /// </summary>
    protected override bool OnBackgroundClicked() {
      UserInteractionAnalyticTracking.PopupClosed();
      return base.OnBackgroundClicked();
    }

    /// <summary>
    /// Children are laid out at the design width with the height divided by the scale, then
    /// MainContent is scaled back up; with a design width of 375 and a width of 750 the factor is 2
    /// and the 300 top offset becomes a 600 margin.
    /// </summary>
    protected override void LayoutChildren(double x, double y, double width, double height) {
      double yOffsetBackgroundColor = 300;
      double innerWidth = ViewUtility.MadeForWidth;
      double multiply = width / innerWidth;
      // A width of zero or less would give a non-positive scale, so it falls back to 1.
      if (multiply <= 0) {
        multiply = 1;
      }
      base.LayoutChildren(x, y, innerWidth, height / multiply);

      MainContent.Scale = multiply;
      MainContent.Margin = new Thickness(0, yOffsetBackgroundColor * multiply, 0, 0);
    }

    /// <summary>
    /// Started in the constructor and ended at the end of UpdateAddToActivePlaylistViews.
    /// </summary>
    private void StartLoadingAnimation() {
      LoadingAnimation.StartLoadingAnimation();
    }

    private void EndLoadingAnimation() {
      LoadingAnimation.EndLoadingAnimation();
    }
  }
}
