/*
 * Holds the signed-in user's playlist library in one shared instance and keeps it in step with the
 * main server, the quote scheduler and analytics. Initialize builds the library from the login
 * response, and most members read Library, so it has to run first. Each changing method sends one
 * request through RestService. It updates the local lists either before the request (follow,
 * unfollow, unsubscribe, delete playlist) or only after a usable reply (subscribe, create). The
 * playlist methods end by raising ModelUpdated, and changes to the user's own quotes resync the
 * scheduler whenever that playlist is subscribed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.LocalNotificationScheduler;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Facebook;

namespace QuoteTest.Scripts.Models.Library
{
    public class LibraryModel
    {
        /// <summary>
        /// The one shared instance; the constructor is protected, so outside code reaches the model
        /// only through this field.
        /// </summary>
        public static LibraryModel Instance = new LibraryModel();
        /// <summary>
        /// Raised after playlist changes made through this model.
        /// </summary>
        public Action ModelUpdated;
        
        protected LibraryModel()
        {
            
        }

        public LibraryWrapper Library { get; private set; }
        
        public void Initialize(LoginResponse loginResponse)
        {
            Library = new LibraryWrapper(loginResponse.library.savedPlaylists.ConvertAll(PlaylistWrapper.GetWrapper),
                loginResponse.library.subscribedPlaylists.ConvertAll(PlaylistWrapper.GetWrapper),
                loginResponse.library.userPlaylists.ConvertAll(PlaylistWrapper.GetWrapper),
                PlaylistWrapper.GetWrapper(loginResponse.library.ownQuotesPlaylist));
            // The scheduler gets the subscribed list as soon as it is built from the login data.
            QuoteScheduler.Instance.SyncSubscribedPlaylists(Library.SubscribedPlaylists);
            
            // Clearing the event drops every handler registered earlier, so listeners must
            // subscribe after Initialize.
            ModelUpdated = null;
        }

        /// <summary>
        /// Collects playlists whose name contains searchString, ignoring case, in this order:
        /// saved, user-created, subscribed, own quotes, then liked quotes. A playlist whose Id is
        /// already collected is skipped, so one that sits in two lists appears once, at its first
        /// position. An empty search string matches every name, because IndexOf returns 0 for it.
        /// </summary>
        public List<PlaylistWrapper> SearchPlaylists(string searchString)
        {
            var playlists = new List<PlaylistWrapper>();

            foreach (var playlist in Library.SavedPlaylists)
            {
                if (playlist.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0
                    && playlists.Find(p => p.Id == playlist.Id) == null)
                {
                    playlists.Add(playlist);
                }
            }
            
            foreach (var playlist in Library.UserPlaylists)
            {
                if (playlist.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0
                    && playlists.Find(p => p.Id == playlist.Id) == null)
                {
                    playlists.Add(playlist);
                }
            }

            foreach (var playlist in Library.SubscribedPlaylists)
            {
                if (playlist.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0
                    && playlists.Find(p => p.Id == playlist.Id) == null)
                {
                    playlists.Add(playlist);
                }
            }

            if (Library.OwnedQuotes.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0
                && playlists.Find(p => p.Id == Library.OwnedQuotes.Id) == null)
            {
                playlists.Add(Library.OwnedQuotes);
            }

            // The liked-quotes playlist comes from PlaylistsModel rather than from the library
            // lists.
            if (PlaylistsModel.Instance.LikedQuotesPlaylist.Name
                    .IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                if (playlists.Find(p => p.Id == PlaylistsModel.Instance.LikedQuotesPlaylist.Id) == null)
                {
                    playlists.Add(PlaylistsModel.Instance.LikedQuotesPlaylist);
                }
            }

            return playlists;
        }

        public async Task EditPlaylist(PlaylistWrapper playlist)
        {
            // The reply is not examined; ModelUpdated fires once the request completes, whatever
            // the server answered.
            await RestService.Instance.SendRequestToMainServer<EditPlaylistResponse>(EditPlaylistRequest.Url,
                new EditPlaylistRequest()
                {
                    playlist = PlaylistWrapper.ToProto(playlist)
                });
            
            ModelUpdated?.Invoke();
        }

        public bool CanSubscribeToPlaylist(PlaylistWrapper playlistWrapper)
        {
            // Allows one more subscription only while the count stays within the limit. With a
            // limit of 3, two current subscriptions pass (3 <= 3) and three fail. A locked
            // playlist also needs all features unlocked.
            return Library.SubscribedPlaylists.Count + 1 <= UserModel.Instance.MaxNumberOfActivePlaylists 
                   && (UserModel.Instance.HasUnlockedAllFeatures || !playlistWrapper.IsLocked);
        }
        
        public async Task SubscribeToPlaylist(PlaylistWrapper wrapper)
        {
            var response = await RestService.Instance
                .SendRequestToMainServer<SubscribePlaylistResponse>(SubscribePlaylistRequest.Url,
                    new SubscribePlaylistRequest
                    {
                        playlistId = wrapper.Id,
                        unscubscribe = false,
                        userId = UserModel.Instance.UserId
                    });

            // The library changes only when the server returns the playlist; otherwise nothing is
            // updated and no event fires.
            if (response != null && response.playlist != null)
            {
                // local 
                Library.SubscribedPlaylists.Insert(0, wrapper);
                // The wrapper was inserted at the front, so the newest subscription is listed
                // first. Its quotes are then updated from the server's list, or from an empty list
                // when the server sends none.
                wrapper.UpdateQuotes(response.playlist.quotes ?? new List<Quote>());
                
                // The scheduler, analytics and listeners hear of the subscription only after the
                // local list and quotes are updated.
                QuoteScheduler.Instance.OnPlaylistSubscribed(wrapper);
                UserActionTracker.SubscribePlaylist(wrapper);
                ModelUpdated?.Invoke();
            }
        }

        public async Task UnsubscribeToPlaylist(PlaylistWrapper wrapper)
        {
            // local 
            var playlist = Library.SubscribedPlaylists.Find(p => p.Id == wrapper.Id);
            // Matching is by Id, so a different wrapper instance for the same playlist is still
            // removed; the request is sent even if no entry was found.
            if (playlist != null)
            {
                Library.SubscribedPlaylists.Remove(playlist);
            }

            // The reply is not checked; the scheduler, tracker and event run after the request
            // whatever it returns.
            await RestService.Instance
                .SendRequestToMainServer<SubscribePlaylistResponse>(
                    SubscribePlaylistRequest.Url,
                    new SubscribePlaylistRequest
                    {
                        playlistId = wrapper.Id,
                        unscubscribe = true,
                        userId = UserModel.Instance.UserId
                    });
            
            QuoteScheduler.Instance.OnPlaylistUnsubscribed(wrapper, true);
            UserActionTracker.UnsubscribePlaylist(wrapper);
            ModelUpdated?.Invoke();
        }

        /// <summary>
        /// Being async void, this cannot be awaited, so ModelUpdated is the only sign that the
        /// request finished. The wrapper is added locally before the server is asked.
        /// </summary>
        public async void FollowPlaylist(PlaylistWrapper wrapper)
        {
            // local 
            Library.SavedPlaylists.Add(wrapper);

            await RestService.Instance
                .SendRequestToMainServer<FollowPlaylistResponse>(
                    FollowPlaylistRequest.Url,
                    new FollowPlaylistRequest
                    {
                        playlistId = wrapper.Id,
                        userId = UserModel.Instance.UserId,
                        unfollow = false
                    });
            
            UserActionTracker.SavePlaylist(wrapper);
            
            ModelUpdated?.Invoke();
        }

        public async void UnfollowPlaylist(PlaylistWrapper wrapper)
        {
            // local 
            var playlist = Library.SavedPlaylists.Find(p => p.Id == wrapper.Id);
            // Matching is by Id, as in UnsubscribeToPlaylist; the unfollow request goes out
            // whether or not a local entry was removed.
            if (playlist != null)
            {
                Library.SavedPlaylists.Remove(playlist);
            }

            await RestService.Instance
                .SendRequestToMainServer<FollowPlaylistResponse>(
                    FollowPlaylistRequest.Url,
                    new FollowPlaylistRequest
                    {
                        playlistId = wrapper.Id,
                        userId = UserModel.Instance.UserId,
                        unfollow = true
                    });
            
            UserActionTracker.UnfollowPlaylist(wrapper);
            
            ModelUpdated?.Invoke();
        }

        /// <summary>
        /// Unlike the follow methods, nothing changes locally until the server replies with the
        /// stored playlist.
        /// </summary>
        public async void CreatePlaylist(PlaylistWrapper wrapper)
        {
            var response = await RestService.Instance
                .SendRequestToMainServer<CreatePlaylistResponse>(
                    CreatePlaylistRequest.Url,
                    new CreatePlaylistRequest
                    {
                       playlist = PlaylistWrapper.ToProto(wrapper),
                       userId = UserModel.Instance.UserId
                    });
            
            // A failed request leaves the library unchanged.
            if (response?.playlist == null)
                return;

            // The library keeps a wrapper built from the server's playlist, not the one passed in,
            // so the stored entry reflects what the server saved.
            PlaylistWrapper createdWrapper = PlaylistWrapper.GetWrapper(response.playlist);
            
            // local 
            Library.UserPlaylists.Add(createdWrapper);
            
            UserActionTracker.CreatePlaylist(createdWrapper);

            FacebookManager.LogEvent("CreatedPlaylist", 1d);
            
            ModelUpdated?.Invoke();
        }

        public bool IsSubscribed(PlaylistWrapper playlistWrapper)
        {
            return Library.SubscribedPlaylists.Exists(p => p.Id == playlistWrapper.Id);
        }

        /// <summary>
        /// Only UserPlaylists loses the entry, by Id; the saved and subscribed lists are left as
        /// they are. Being async void, callers cannot await it.
        /// </summary>
        public async void DeletePlaylist(PlaylistWrapper wrapper)
        {
            // local 
            var playlist = Library.UserPlaylists.Find(p => p.Id == wrapper.Id);
            if (playlist != null)
            {
                Library.UserPlaylists.Remove(playlist);
            }
            
            await RestService.Instance
                .SendRequestToMainServer<DeletePlaylistResponse>(
                    DeletePlaylistRequest.Url,
                    new DeletePlaylistRequest
                    {
                        playlistId = wrapper.Id,
                        userId = UserModel.Instance.UserId
                    });
            
            ModelUpdated?.Invoke();
        }

        /// <summary>
        /// Uses the same limit rule as CanSubscribeToPlaylist: with a limit of 10, nine own quotes
        /// allow creation and ten do not.
        /// </summary>
        public bool CanCreateQuote => Library.OwnedQuotes.Quotes.Count + 1 <= UserModel.Instance.MaxNumberOfCreatedQuotes;

        public async Task CreateQuote(Quote quote)
        {
            var response = await RestService.Instance
                .SendRequestToMainServer<CreateQuoteResponse>(CreateQuoteRequest.Url,
                    new CreateQuoteRequest
                    {
                       userId = UserModel.Instance.UserId,
                       quote = quote 
                    });
            // Only a reply carrying a quote changes state; otherwise the library, analytics,
            // scheduler and rewards are left untouched.
            if (response != null && response.quote != null)
            {
                Library.OwnedQuotes.Add(response.quote);
                // The server's id is copied onto the caller's quote object, so later edits or
                // deletes through that object send the server's id.
                quote.id = response.quote.id;

                UserActionTracker.CreateQuote(quote);
                FacebookManager.LogEvent("CreatedQuote", 1d);

                // The scheduler is resynced only when the own-quotes playlist is among the
                // subscriptions, matched by Id.
                if (IsSubscribed(Library.OwnedQuotes))
                {
                    QuoteScheduler.Instance.SyncPlaylist(Library.OwnedQuotes, true);
                }
                
                VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.CreateQuote);
            }
        }

        public async Task EditQuote(Quote quote)
        {
            // The quote is sent as it is and the reply is ignored; tracking and the resync follow
            // once the request completes.
            await RestService.Instance
                .SendRequestToMainServer<EditQuoteResponse>(EditQuoteRequest.Url,
                    new EditQuoteRequest
                    {
                        userId = UserModel.Instance.UserId,
                        quote = quote
                    });
            
            UserActionTracker.EditQuote(quote);
            
            if (IsSubscribed(Library.OwnedQuotes))
            {
                QuoteScheduler.Instance.SyncPlaylist(Library.OwnedQuotes, true);
            }
        }
        public async Task DeleteQuote(Quote quote, PlaylistWrapper currentPlaylist)
        {
            await RestService.Instance
                .SendRequestToMainServer<DeleteQuoteResponse>(DeleteQuoteRequest.Url,
                    new DeleteQuoteRequest
                    {
                        userId = UserModel.Instance.UserId,
                        quoteId = quote.id
                    });
            
            // Local removal happens only after the request returns, unlike the playlist deletions,
            // which remove first.
            Library.OwnedQuotes.Remove(quote);
            // When currentPlaylist is null, only OwnedQuotes loses the quote.
            currentPlaylist?.Remove(quote);

            if (IsSubscribed(Library.OwnedQuotes))
            {
                QuoteScheduler.Instance.SyncPlaylist(Library.OwnedQuotes, true);
            }
            
            UserActionTracker.DeleteQuote(quote);
        }
    }
}
