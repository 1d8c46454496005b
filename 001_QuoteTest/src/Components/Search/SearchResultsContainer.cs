/*
 * Runs a debounced search and shows its results. PerformSearch cancels any earlier call's token
 * source, waits a configured delay, fetches results and hands them to ShowSearchContent.
 * ShowSearchContent toggles the playlist, book, author and quote sections and the premium prompt.
 * It also keeps the response so OnFeatureStatusUpdated can redraw it, while HideSearchContent
 * cancels pending work and resets the view. FetchingGroup is a public field dereferenced without a
 * null check, so it must be assigned before any search or hide.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuoteTest.Components.Playlists;
using QuoteTest.Components.Quotes;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResultsContainer : ContentView
    {
        /// <summary>
        /// Shared by PerformSearch and HideSearchContent. Each search replaces it, so a newer
        /// search or a hide can cancel an older search that is still waiting.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Last response passed to ShowSearchContent, kept so OnFeatureStatusUpdated can redraw the
        /// same results.
        /// </summary>
        private SearchResposne displayedSearchResponse;

        public VisualElement FetchingGroup;

        /// <summary>
        /// Becomes true after the first display has waited 200 ms with a null ItemsSource; later
        /// displays skip that wait.
        /// </summary>
        private bool initializedQuotes;

        /// <summary>
        /// One shared empty list, assigned while fetching or hidden, so UpdateCurrentQuoteIndex
        /// sees Count 0 and hides the label.
        /// </summary>
        private readonly List<Quote> emptyList = new List<Quote>();

        public SearchResultsContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Performs search.
        /// </summary>
        /// <param name="text">Search keyword.</param>
        public async Task PerformSearch(string text)
        {
            // Cancelling the old source makes its pending Task.Delay throw
            // OperationCanceledException, which is swallowed below. Example: with a 300 ms delay,
            // calls 100 ms apart leave only the second text to be searched.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = _cancellationTokenSource.Token;

            ShowSearchFechingContent();

            try
            {
                await Task.Delay(SettingsModel.Instance.DynamicSettings.SearchDelayMllis, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                SearchResposne searchResponse = await QuotesModel.Instance.Search(text);

                // Search takes no token, so a search that is superseded while in flight is dropped
                // here rather than overwriting newer results.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // A null response leaves the fetching view showing.
                if (searchResponse != null)
                {
                    ShowSearchContent(searchResponse);
                }

                // Recorded for every search that was not cancelled, even when the response was
                // null.
                VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.WisdomCornerSearch);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void OnFeatureStatusUpdated()
        {
            // Redraws only while the premium prompt is visible, so the prompt is re-checked
            // against HasUnlockedFullSearch after a status change.
            if (GoPremiumHolder.IsVisible && displayedSearchResponse != null)
            {
                ShowSearchContent(displayedSearchResponse);
            }
        }

        /// <summary>
        /// Because this is async void, PerformSearch does not await it and its exceptions cannot
        /// reach the caller. The whole body is therefore wrapped, and failures go to analytics.
        /// </summary>
        private async void ShowSearchContent(SearchResposne searchResponse)
        {
            try
            {
                displayedSearchResponse = searchResponse;

                GrpContent.IsVisible = true;
                FetchingGroup.IsVisible = false;

                // Show playlists.
                if (searchResponse.playlists != null && searchResponse.playlists.Count > 0)
                {
                    playlistContent.IsVisible = true;

                    searchPlaylistsList.ItemsSource = searchResponse.playlists.ConvertAll(PlaylistWrapper.GetWrapper);
                }
                else
                {
                    playlistContent.IsVisible = false;
                }

                // Show books.
                if (searchResponse.books != null
                    && searchResponse.books.Count > 0
                    && ProgressionUtil.IsFeatureUnlocked(FeatureId.WisdomCornerBooks))
                {
                    booksContent.IsVisible = true;

                    bookList.ItemsSource = searchResponse.books.ConvertAll(PlaylistWrapper.GetWrapper);
                }
                else
                {
                    booksContent.IsVisible = false;
                }

                // Show authors.
                if (searchResponse.authors != null
                    && searchResponse.authors.Count > 0
                    && ProgressionUtil.IsFeatureUnlocked(FeatureId.WisdomCornerAuthors))
                {
                    authorsContent.IsVisible = true;

                    authorsList.ItemsSource = searchResponse.authors.ConvertAll(PlaylistWrapper.GetWrapper);
                }
                else
                {
                    authorsContent.IsVisible = false;
                }

                // Show quotes.
                LstQuotes.IsVisible = true;
                if (!initializedQuotes)
                {
                    // Fix bug where first toggle of quote is wrong vertical position.
                    LstQuotes.ItemsSource = null;
                    // PerformSearch has already returned by the time this wait ends, so quotes
                    // appear about 200 ms after the other sections on the first display.
                    await Task.Delay(200);
                    initializedQuotes = true;
                }

                LstQuotes.ItemsSource = searchResponse.quotes;
                CurrentQuoteIndexLabel.IsVisible = true;
                // Sets the label to "1/N", or hides it when the quotes are null or empty.
                UpdateCurrentQuoteIndex(0);

                // The prompt appears only for users without full search who received at least one
                // quote.
                if (!UserModel.Instance.HasUnlockedFullSearch
                    && searchResponse.quotes != null && searchResponse.quotes.Count > 0)
                {
                    ShowGoPremiumHolder();
                }
                else
                {
                    HideGoPremiumHolder();
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to do search.");
            }
        }

        private void ShowSearchFechingContent()
        {
            FetchingGroup.IsVisible = true;
            GrpContent.IsVisible = false;
            booksContent.IsVisible = false;
            authorsContent.IsVisible = false;
            playlistContent.IsVisible = false;
            LstQuotes.IsVisible = false;
            LstQuotes.ItemsSource = emptyList;
            CurrentQuoteIndexLabel.IsVisible = false;
        }

        public void HideSearchContent()
        {
            _cancellationTokenSource?.Cancel();
            FetchingGroup.IsVisible = false;
            playlistContent.IsVisible = false;
            // Unlike the fetching state, the content group and quote list stay visible but hold
            // the empty list.
            GrpContent.IsVisible = true;
            booksContent.IsVisible = false;
            authorsContent.IsVisible = false;
            LstQuotes.IsVisible = true;
            CurrentQuoteIndexLabel.IsVisible = false;

            LstQuotes.ItemsSource = emptyList;

            HideGoPremiumHolder();
        }

        private void ShowGoPremiumHolder()
        {
            GoPremiumHolder.IsVisible = true;
            // -1 restores automatic sizing. In the hide method, the holder's height of 0 collapses
            // it, and ForceLayout re-measures after either change.
            GoPremiumHolder.HeightRequest = -1;
            GoPremiumHolder.Holder.HeightRequest = -1;
            GoPremiumHolder.ForceLayout();
        }

        private void HideGoPremiumHolder()
        {
            GoPremiumHolder.IsVisible = false;
            GoPremiumHolder.HeightRequest = -1;
            GoPremiumHolder.Holder.HeightRequest = 0;
            GoPremiumHolder.ForceLayout();
        }

        private void OnListSwiped(object sender, SwipedEventArgs e)
        {
            // Any direction other than Up, including left or right, is tracked as a downward
            // scroll.
            if (e.Direction == SwipeDirection.Up)
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollQuoteUp);
            }
            else
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollQuoteDown);
            }
        }

        private void OnQuoteBtnMoreClicked(object sender, EventArgs e)
        {
            // The sender is cast to QuoteComponent and passed with a null second argument.
            QuoteViewUtilities.MenuClicked(sender as QuoteComponent, null);
        }

        private void LstQuotes_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // CenterItemIndex is zero-based; UpdateCurrentQuoteIndex adds one for display.
            UpdateCurrentQuoteIndex(e.CenterItemIndex);
        }

        private void UpdateCurrentQuoteIndex(int index)
        {
            // The as-cast yields null when ItemsSource is null or not a List<Quote>, which hides
            // the label. Example: index 2 with 5 quotes shows "3/5".
            List<Quote> quotes = LstQuotes.ItemsSource as List<Quote>;

            if (quotes == null || quotes.Count == 0)
            {
                CurrentQuoteIndexLabel.IsVisible = false;
                return;
            }

            CurrentQuoteIndexLabel.IsVisible = true;
            CurrentQuoteIndexLabel.Text = index + 1 + "/" + quotes.Count;
        }

        private void QuoteComponent_BindingContextChanged(object sender, EventArgs e)
        {
            if (sender is QuoteComponent quoteComponent)
            {
                // Each time a quote component gets a new binding context, its Parent is set to the
                // quote list.
                quoteComponent.Parent = LstQuotes;
            }
        }
    }
}
