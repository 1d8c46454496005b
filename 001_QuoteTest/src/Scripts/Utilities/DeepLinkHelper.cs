/*
 * Collects deep-link targets (playlist, quote, principle, feed post, feed comment and a reflect
 * request) into one pending DeepLinkObjects record, then opens them together. The Add methods,
 * ScheduleReflect and HandleFocus only write fields, and nothing opens until TryFetchAndClear
 * runs. That method starts each Fetch method concurrently, waits for all of them, and then
 * replaces the record with an empty one. A later Add overwrites an earlier value of the same kind,
 * so at most one target of each kind is pending.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Feed;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Share;

namespace QuoteTest.Scripts.Utilities
{
    public class DeepLinkHelper
    {
        /// <summary>
        /// Pending targets, where a null field means nothing of that kind is queued; Clear replaces
        /// the whole record instead of resetting fields.
        /// </summary>
        private DeepLinkObjects deepLinkObjects = new DeepLinkObjects();

        public void AddPlaylist(long playlistId)
        {
            deepLinkObjects.PlaylistId = playlistId;
        }

        public void ScheduleReflect()
        {
            deepLinkObjects.Reflect = true;
        }

        public void AddQuote(long quoteId)
        {
            deepLinkObjects.QuoteId = quoteId;
        }

        public void AddPrincipleId(long principleId)
        {
            deepLinkObjects.PrincipleId = principleId;
        }

        /// <summary>
        /// Queues the playlist and the quote ("crush") that a login answer asks to open; 0 means
        /// none.
        /// </summary>
        public void HandleFocus(long requestedPlaylist, long requestedCrush)
        {
            // Only positive ids are queued, e.g. HandleFocus(12, 0) queues playlist 12 and leaves
            // any pending quote untouched.
            if (requestedPlaylist > 0)
            {
                AddPlaylist(requestedPlaylist);
            }

            if (requestedCrush > 0)
            {
                AddQuote(requestedCrush);
            }
        }

        public void AddFeedPost(long feedPostId)
        {
            deepLinkObjects.FeedPostId = feedPostId;
        }

        public void AddFeedComment(string feedCommentId)
        {
            deepLinkObjects.FeedCommentId = feedCommentId;
        }

        public async Task TryFetchAndClear(bool willDoRelogin)
        {
            // The pending targets stay in place when logged out or about to relogin, so a later
            // call after login can still open them.
            if (!LoginModel.Instance.IsLoggedIn || willDoRelogin)
            { return; }

            try
            {
                // Every Fetch is started before any is awaited, so the popups are requested
                // concurrently, and each returns at once if its target is not queued.
                var fetchPlaylistTask = FetchPlaylist();
                var fetchQuoteTask = FetchQuote();
                var fetchPrincipleTask = FetchPrinciple();
                var fetchPostTask = FetchPost();
                var fetchCommentTask = FetchComment();
                var fetchReflectTask = FetchReflect();

                // WhenAll waits for every task even if one fails, then rethrows, which lands in
                // the catch below.
                await Task.WhenAll(
                    fetchPlaylistTask,
                    fetchQuoteTask,
                    fetchPrincipleTask,
                    fetchPostTask,
                    fetchCommentTask,
                    fetchReflectTask);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to open deep link");
            }

            // Runs after success or failure alike, so a link that fails to open is dropped rather
            // than retried.
            Clear();
        }

        private async Task FetchPlaylist()
        {
            if (!deepLinkObjects.PlaylistId.HasValue)
            { return; }

            PlaylistWrapper playlistWrapper = await PlaylistsModel.Instance.GetFullPlaylistWrapper(deepLinkObjects.PlaylistId.Value);

            // A null wrapper opens nothing.
            if (playlistWrapper != null)
            {
                await PlaylistUtil.OpenPopup(playlistWrapper, true);
            }
        }

        private async Task FetchQuote()
        {
            if (!deepLinkObjects.QuoteId.HasValue)
            { return; }

            Messages.Quote quote = await QuotesModel.Instance.GetFullQuote(deepLinkObjects.QuoteId.Value);

            if (quote != null)
            {
                await PopupManager.PushModalAsync(new QuotePreviewPopup(quote));
            }
        }

        private async Task FetchPrinciple()
        {
            if (!deepLinkObjects.PrincipleId.HasValue)
            { return; }

            // Looked up synchronously among the loaded principles rather than fetched.
            PrincipleWrapper principle = PrinciplesModel.Instance.FindPrincipleById(deepLinkObjects.PrincipleId.Value);

            if (principle != null)
            {
                await PrinciplePreviewPopup.Show(principle);
            }
        }

        private async Task FetchPost()
        {
            if (!deepLinkObjects.FeedPostId.HasValue)
            { return; }
            await FeedPostPopup.ShowPost(deepLinkObjects.FeedPostId.Value);
        }

        private async Task FetchReflect()
        {
            // ScheduleReflect sets this flag, and when it is present the reflect flow runs after a
            // 400 ms wait.
            if (!deepLinkObjects.Reflect.HasValue)
            { return; }

            await Task.Delay(400);

            await ReflectUtil.TryToReflect();
        }

        private async Task FetchComment()
        {
            if (deepLinkObjects.FeedCommentId == null)
            { return; }

            // Acts only when a single slash splits the value into two parts, the post id first and
            // the comment id second, each parsed by ShareService.ParseShareItemId; any other shape
            // is ignored.
            String[] split = deepLinkObjects.FeedCommentId.Split('/');
            if (split.Length != 2)
            { return; }
            long postId = ShareService.ParseShareItemId(split[0]);
            long commentId = ShareService.ParseShareItemId(split[1]);

            await FeedPostPopup.ShowComment(new FeedPostCommentMsg { id = commentId, postId = postId });
        }

        public void Clear()
        {
            deepLinkObjects = new DeepLinkObjects();
        }
    }

    /// <summary>
    /// Plain data holder for pending deep-link targets, with every field defaulting to null.
    /// </summary>
    public class DeepLinkObjects
    {
        public long? PlaylistId;
        public long? QuoteId;
        public long? PrincipleId;
        public long? FeedPostId;
        public string FeedCommentId;
        public bool? Reflect;
        public long? HabitId;
    }
}
