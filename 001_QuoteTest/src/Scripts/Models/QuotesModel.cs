/*
 * Singleton for quote actions against the main server: liking and unliking, fetching full quotes,
 * recommendations, radio playlists, search and reports. Likes change the local liked playlist and
 * counts first, then send SaveQuoteRequest and notify OnLikedHappend. When no one is logged in,
 * likes go to LoginModel's registration list instead. Reporting is gated by dynamic settings
 * through EnabledQuoteReporting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.LocalNotificationScheduler;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Utilities.Facebook;
using Exception = System.Exception;


namespace QuoteTest.Scripts.Models
{
    public class QuotesModel
    {
        public static QuotesModel Instance = new QuotesModel();
        public Action OnLikedHappend;
        /// <summary>
        /// Always true before login. After login it checks whether one more like fits: with a
        /// maximum of 50, 49 liked quotes give 50 &gt; 50, which is false, so liking is allowed.
        /// With 50 liked, 51 &gt; 50, so it is not.
        /// </summary>
        public bool CanLikeQuote => !LoginModel.Instance.IsLoggedIn ||
                                    !(PlaylistsModel.Instance.LikedQuotesPlaylist.Quotes.Count + 1 >
                                      UserModel.Instance.MaxNumberOfLikedQuotes);

        /// <summary>
        /// The login response is not read. Clearing the handler at each login drops handlers from
        /// the previous session.
        /// </summary>
        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            OnLikedHappend = null;
        }

        public async Task<Quote> GetFullQuote(long quoteId)
        {
            GetFullQuoteRequest request = new GetFullQuoteRequest();
            request.quoteId = quoteId;
            
            var response =
                await RestService.Instance.SendRequestToMainServer<GetFullQuoteResponse>(GetFullQuoteRequest.Url,
                    request);

            // Null when the request yields no response.
            return response?.quote;
        }
        
        /// <summary>
        /// async void: the caller cannot await it or catch its exceptions. It returns at the first
        /// await with the local changes already made.
        /// </summary>
        public async void LikeQuote(Quote quote)
        {
            if (LoginModel.Instance.IsLoggedIn)
            {
                PlaylistsModel.Instance.LikedQuotesPlaylist.Add(quote);

                quote.likes++;

                PlaylistsModel.Instance.LikedQuotesPlaylist.NumOfQuote++;

                // The liked playlist is resynced with the scheduler only when the user is
                // subscribed to it, after the quote has been added.
                if (LibraryModel.Instance.IsSubscribed(PlaylistsModel.Instance.LikedQuotesPlaylist))
                {
                    QuoteScheduler.Instance.SyncPlaylist(PlaylistsModel.Instance.LikedQuotesPlaylist, true);
                }

                
                
                SaveQuoteRequest saveQuoteRequest = new SaveQuoteRequest
                {
                    userId = UserModel.Instance.User.id,
                    quoteId = quote.id,
                    liked = true
                };
                SaveQuoteResponse response =
                    await RestService.Instance.SendRequestToMainServer<SaveQuoteResponse>(SaveQuoteRequest.Url,
                        saveQuoteRequest);

                // Runs after the server call completes, whatever its result. The interest update
                // below receives null when there was no response.
                OnLikedHappend?.Invoke();
                FacebookManager.LogEvent("LikedQuote", 1);
                
                VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.LikeQuote);
                UserInterestModel.Instance.UpdateState(response?.interestUpdateResponse, InterestUpdateSource.LikeQuote);
            }
            else
            {
                // Not logged in: the like is only remembered in LoginModel and no request is sent.
                LoginModel.Instance.LikeRegistrationQuote(quote);
            }
        }

        /// <summary>
        /// Mirrors LikeQuote with decrements, but sends no Facebook, reward or interest updates.
        /// </summary>
        public async void UnlikeQuote(Quote quote)
        {
            if (LoginModel.Instance.IsLoggedIn)
            {
                quote.likes--;
                PlaylistsModel.Instance.LikedQuotesPlaylist.Remove(quote);
                PlaylistsModel.Instance.LikedQuotesPlaylist.NumOfQuote--;

                if (LibraryModel.Instance.IsSubscribed(PlaylistsModel.Instance.LikedQuotesPlaylist))
                {
                    QuoteScheduler.Instance.SyncPlaylist(PlaylistsModel.Instance.LikedQuotesPlaylist, true);
                }

                SaveQuoteRequest saveQuoteRequest = new SaveQuoteRequest
                {
                    userId = UserModel.Instance.User.id,
                    quoteId = quote.id,
                    liked = false
                };

                await
                    RestService.Instance.SendRequestToMainServer<SaveQuoteResponse>(
                        SaveQuoteRequest.Url, saveQuoteRequest);
                
                OnLikedHappend?.Invoke();
            }
            else
            {
                // Throws if LoginModel has no registration likes yet, since its list starts null.
                LoginModel.Instance.UnlikeRegistrationQuote(quote);
            }
        }
        
        

        /// <summary>
        /// Sends a separate Search analytics event for each filter given. It never returns null: a
        /// failed request or a missing list yields an empty list.
        /// </summary>
        public async Task<List<Quote>> GetQuotesAsync(string topic = null, string author = null)
        {
            if (topic != null)
            {
                AnalyticsTracker.SendEvent("Search", "topic", topic);
            }

            if (author != null)
            {
                AnalyticsTracker.SendEvent("Search", "author", author);
            }

            GetRecommendedResponse response = await RestService.Instance.SendRequestToMainServer<GetRecommendedResponse>(GetRecommendedRequest.Url,
                    new GetRecommendedRequest()
                    {
                        userId = UserModel.Instance.User.id,
                        topic = topic,
                        author = author
                    });

            if (response?.quotes == null)
            {
                return new List<Quote>();
            }

            return response.quotes;
        }

        public void ReportQuote(Quote quote)
        {
            // The request is started but not awaited, so its response and any failure are not
            // observed here.
            RestService.Instance.SendRequestToMainServer<ReportQuoteResponse>(ReportQuoteRequest.Url, new ReportQuoteRequest()
            {
                quoteId = quote.id
            });
        }

        public async Task<PlaylistWrapper> GetQuoteRadioPlaylist(long quoteId)
        {
            GetQuoteRadioRequest request = new GetQuoteRadioRequest();
            request.quoteId = quoteId;
            request.userId = UserModel.Instance.UserId;

            var response =
                await RestService.Instance.SendRequestToMainServer<GetQuoteRadioResponse>(GetQuoteRadioRequest.Url,
                    request);

            // Null when the request fails or the server returns nothing.
            // SimilarPlaylists stays null when none are recommended.
            if (response == null)
            {
                return null;
            }

            // Each recommended playlist is wrapped the same way as the main one.
            PlaylistWrapper playlistWrapper = PlaylistWrapper.GetWrapper(response.playlist);
            playlistWrapper.SimilarPlaylists =
                response.recommendedPlaylists?.ConvertAll<PlaylistWrapper>(PlaylistWrapper.GetWrapper);

            return playlistWrapper;
        }

        public async Task<SearchResposne> Search(string search)
        {
            // Returns whatever the RestService call produced, without any check.
            return await RestService.Instance.SendRequestToMainServer<SearchResposne>(SearchRequest.Url,
                new SearchRequest() {searchQuery = search});
        }

        public bool EnabledQuoteReporting
        {
            // Checks in order: false until SettingsModel has settings, false without
            // ReportSettings, true when EnabledForAll is set. Otherwise true only if the current
            // user id is in AvailableToUsers.
            get
            {
                if (!SettingsModel.Instance.Initialized)
                {
                    return false;
                }

                if (SettingsModel.Instance.DynamicSettings.ReportSettings == null)
                {
                    return false;
                }

                if (SettingsModel.Instance.DynamicSettings.ReportSettings.EnabledForAll)
                {
                    return true;
                }

                if (SettingsModel.Instance.DynamicSettings.ReportSettings.AvailableToUsers.IsNullOrEmpty())
                {
                    return false;
                }

                return SettingsModel.Instance.DynamicSettings.ReportSettings.AvailableToUsers.Contains(UserModel.Instance.UserId);
            }
        }
    }
}
