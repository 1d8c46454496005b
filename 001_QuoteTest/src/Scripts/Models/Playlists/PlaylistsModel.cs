/*
 * Holds the client's playlist state in one shared instance and wraps the server calls that read or
 * change playlists. Initialize copies the liked-quotes playlist, daily mix, unlocked ids and
 * personalisation flag from the login response, and clears both event handlers, so listeners must
 * subscribe after it runs. Most cloud methods build a request with the current user id and send it
 * through RestService. They then update wrappers and raise PlaylistUpdated, or, after adds and
 * deletes, keep the local playlist and the quote schedule in step. The daily mix personalization
 * methods hand back the raw server responses. SearchPageContentWrapper converts search page
 * content into wrappers and sorts the author and book lists with compareByLocked.
 */
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.LocalNotificationScheduler;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuoteTest.Scripts.Models.Playlists
{
    public class PlaylistsModel
    {
        /// <summary>
        /// The only instance this class creates; the private constructor stops other code from
        /// making more.
        /// </summary>
        public static PlaylistsModel Instance = new PlaylistsModel();

        public PlaylistWrapper LikedQuotesPlaylist { get; private set; }
        public PlaylistWrapper DailyMix { get; private set; }

        public List<string> RecentTags { get; private set; }
        public List<string> RecentAuthors { get; private set; }
        
        public List<PlaylistWrapper> RecentPlaylists { get; private set; }

        /// <summary>
        /// Playlist categories for the older home page; no answer of this version carries any, so
        /// it stays empty.
        /// </summary>
        public List<CategoryDefinitionWrapper> Categories { get; } = new List<CategoryDefinitionWrapper>();
        
        public List<long> UnlockedPlaylistIds { get; private set; }

        /// <summary>
        /// Raised when the unlocked id list is replaced or the locking state changes; Initialize
        /// resets it to null.
        /// </summary>
        public Action ModelUpdated;
        /// <summary>
        /// Raised with the refreshed wrapper after GetPlaylistQuotes merges server data into it.
        /// </summary>
        public Action<PlaylistWrapper> PlaylistUpdated;

        public bool EnabledDailyMixPersonalisation { get; private set; }

        private PlaylistsModel()
        {

        }

        public void Initialize(LoginResponse loginResponse)
        {
            UnlockedPlaylistIds = loginResponse.unlockedPlaylistIds;
            LikedQuotesPlaylist = PlaylistWrapper.GetWrapper(loginResponse.likedQuotesPlaylist);
            DailyMix = PlaylistWrapper.GetWrapper(loginResponse.dailyMix);
            EnabledDailyMixPersonalisation = loginResponse.enabledDailyMixPersonalisation;

            // Assigning null drops every handler at once, including any added before this login.
            ModelUpdated = null;
            PlaylistUpdated = null;
        }

        /// <summary>
        /// The whole list is replaced, not merged, before listeners are notified.
        /// </summary>
        public void OnUpdatedUnlockedPlaylists(List<long> unlockedPlaylistsIds)
        {
            UnlockedPlaylistIds = unlockedPlaylistsIds;
            ModelUpdated?.Invoke();
        }

        public void OnLockingStateChanged(bool isUnlockedAll)
        {
            ModelUpdated?.Invoke();
        }

        #region Cloud Interaction

        /// <summary>
        /// The given wrapper is updated in place and the same instance is returned. On a null
        /// response, or one without a playlist, the caller gets the unchanged wrapper back rather
        /// than null, and no event is raised.
        /// </summary>
        public async Task<PlaylistWrapper> GetPlaylistQuotes(PlaylistWrapper wrapper)
        {
            var getPlaylistQuotesRequest = new GetPlaylistQuotesRequest()
            {
                playlistId = wrapper.Id,
                userId = UserModel.Instance.UserId,
            };

            var result = await RestService.Instance.SendRequestToMainServer<GetPlaylistQuotesResponse>(GetPlaylistQuotesRequest.Url, getPlaylistQuotesRequest);

            if (result != null && result.playlist != null)
            {
                wrapper.Update(result.playlist);
                // SimilarPlaylists becomes null when the response carries no recommendations.
                wrapper.SimilarPlaylists = result.recommendedPlaylists?.ConvertAll(PlaylistWrapper.GetWrapper);

                PlaylistUpdated?.Invoke(wrapper);
            }

            return wrapper;
        }

        /// <summary>
        /// Returns void, so callers cannot await it. The local list changes only after the server
        /// call has completed.
        /// </summary>
        public async void AddQuoteToPlaylist(Quote quote, PlaylistWrapper playlist)
        {
            var request = new AddQuotesToPlaylistRequest()
            {
                playlistId = playlist.Id,
                userId = UserModel.Instance.UserId,
                quotes = new List<Quote> { quote }
            };

            var response = await RestService.Instance.SendRequestToMainServer<AddQuotesToPlaylistResponse>(AddQuotesToPlaylistRequest.Url, request);

            // The quote is added locally and the playlist stamped with the current UTC time, so
            // the change shows without refetching.
            playlist.Add(quote);
            playlist.LastTimeUpdated = TimeUtil.UtcNow();

            // Only subscribed playlists are passed to QuoteScheduler.SyncPlaylist, so edits to
            // other playlists change nothing in the scheduler.
            if (LibraryModel.Instance.IsSubscribed(playlist))
            {
                QuoteScheduler.Instance.SyncPlaylist(playlist, true);
            }

            // Every added quote counts once as an AddQuote action for VariableRewardModel.
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.AddQuote);
        }

        /// <summary>
        /// Mirrors AddQuoteToPlaylist, but it can be awaited and records no reward action; the
        /// request carries only the quote id.
        /// </summary>
        public async Task DeleteQuoteFromPlaylist(Quote quote, PlaylistWrapper playlist)
        {
            var request = new DeleteQuoteFromPlaylistRequest()
            {
                playlistId = playlist.Id,
                userId = UserModel.Instance.UserId,
                quoteId = quote.id,
            };
            await RestService.Instance.SendRequestToMainServer<DeleteQuoteFromPlaylistResponse>(DeleteQuoteFromPlaylistRequest.Url, request);

            playlist.Remove(quote);
            playlist.LastTimeUpdated = TimeUtil.UtcNow();

            if (LibraryModel.Instance.IsSubscribed(playlist))
            {
                QuoteScheduler.Instance.SyncPlaylist(playlist, true);
            }
        }

        /// <summary>
        /// Logged-in users are checked against LikedQuotesPlaylist; otherwise the quotes liked
        /// during registration in LoginModel are used. A missing list in either case gives false
        /// rather than an exception.
        /// </summary>
        public bool IsLiked(Quote quote)
        {
            if (LoginModel.Instance.IsLoggedIn)
            {
                return LikedQuotesPlaylist != null && LikedQuotesPlaylist.ContainsQuote(quote);
            }

            return LoginModel.Instance.LikedRegistrationQuotes != null && LoginModel.Instance.LikedRegistrationQuotes.Contains(quote);
        }

        /// <summary>
        /// Wraps the playlist from the author response, with recommendations as SimilarPlaylists or
        /// null when absent.
        /// </summary>
        public async Task<PlaylistWrapper> GetAuthorPlaylist(string authorQuery)
        {
            var request = new GetAuthorQuotesRequest()
            {
                author = authorQuery,
                userId = UserModel.Instance.UserId,
            };

            var result = await RestService.Instance.SendRequestToMainServer<GetAuthorQuotesResponse>(GetAuthorQuotesRequest.Url, request);

            var authorsWrapper = PlaylistWrapper.GetWrapper(result.playlist);
            authorsWrapper.SimilarPlaylists = result.recommendedPlaylists?.ConvertAll(PlaylistWrapper.GetWrapper);

            return authorsWrapper;
        }

        public async Task<PlaylistWrapper> GetAuthorRadio(string author)
        {
            var request = new GetAuthorRadioPlaylistRequest();
            request.author = author;
            request.userId = UserModel.Instance.UserId;

            var result = await RestService.Instance.SendRequestToMainServer<GetAuthorRadioPlaylistResponse>(GetAuthorRadioPlaylistRequest.Url, request);

            // A null response yields null, which OpenPopupInternal turns into the retry alert.
            if (result == null)
            {
                return null;
            }

            var authorRadioPlaylistWrapper = PlaylistWrapper.GetWrapper(result.playlist);
            authorRadioPlaylistWrapper.SimilarPlaylists = result.recommendedPlaylists.ConvertAll(PlaylistWrapper.GetWrapper);

            return authorRadioPlaylistWrapper;
        }

        /// <summary>
        /// Sends only the playlist id, with no user id, and returns null when the response or its
        /// playlist is missing.
        /// </summary>
        public async Task<PlaylistWrapper> GetFullPlaylistWrapper(long playlistId)
        {
            var request = new GetFullPlaylistRequest();
            request.playlistId = playlistId;

            var response = await RestService.Instance.SendRequestToMainServer<GetFullPlaylistResponse>(GetFullPlaylistRequest.Url, request);

            if (response != null && response.playlist != null)
            {
                return PlaylistWrapper.GetWrapper(response.playlist);
            }

            return null;
        }

        #endregion

        #region Daily Mix Personalization

        public async Task<GetDailyMixPersonalizationResponse> GetDailyMixPersonalization()
        {
            var request = new GetDailyMixPersonalizationRequest();
            var response = await RestService.Instance.SendRequestToMainServer<GetDailyMixPersonalizationResponse>(GetDailyMixPersonalizationRequest.Url, request);
         
            return response;
        }

        /// <summary>
        /// The tags and the shouldRemainUpdates value are sent as given. The response is returned
        /// unprocessed, and EnabledDailyMixPersonalisation here is not changed.
        /// </summary>
        public async Task<UpdateDailyMixPersonalizationResponse> UpdateDailyMixPersonalization(List<DailyMixInterestData> newTags, int shouldRemainUpdates)
        {
            var request = new UpdateDailyMixPersonalizationRequest();
            request.newTags = newTags;
            request.shouldRemainUpdates = shouldRemainUpdates;
            var response = await RestService.Instance.SendRequestToMainServer<UpdateDailyMixPersonalizationResponse>(UpdateDailyMixPersonalizationRequest.Url, request);

            return response;
        }

        public async Task<UpdateDailyMixPersonalizationResponse> RemoveDailyMixPersonalization()
        {
            // Uses the same request type and endpoint as the update, with only shouldRemove set,
            // so the server tells removal from update by that flag.
            var request = new UpdateDailyMixPersonalizationRequest();
            request.shouldRemove = true;
            var response = await RestService.Instance.SendRequestToMainServer<UpdateDailyMixPersonalizationResponse>(UpdateDailyMixPersonalizationRequest.Url, request);

            return response;
        }

        #endregion
    }

    public class SearchPageContentWrapper
    {
        public List<PlaylistWrapper> Authors { get; private set; }
        public List<PlaylistWrapper> Books { get; private set; }
        public List<TopicDefinition> Topics { get; private set; }

        /// <summary>
        /// ConvertAll is called directly on authors, books and topics, so each list in the content
        /// must be non-null.
        /// </summary>
        public SearchPageContentWrapper(SearchPageContent searchPageContent)
        {
            Authors = searchPageContent.authors.ConvertAll(PlaylistWrapper.GetWrapper);
            Books = searchPageContent.books.ConvertAll(PlaylistWrapper.GetWrapper);
            // Sorting happens after conversion because compareByLocked compares wrappers, not raw
            // messages.
            Authors.Sort(PlaylistWrapper.compareByLocked);
            Books.Sort(PlaylistWrapper.compareByLocked);
            // Every topic is wrapped with true as its second constructor argument.
            Topics = searchPageContent.topics.ConvertAll((topic) => { return new TopicDefinition(topic, true); });
        }
    }
}
