/*
 * Keeps one process-wide feed client that builds request messages, sends them through RestService
 * to the main server, and turns the replies into wrappers or plain results for callers. A cache of
 * per-post saved flags is filled by saved-info lookups, saved-post fetches and save toggles, and
 * is read back through HasSavedInfo and IsSaved. Deletes, comment edits and save toggles raise
 * events after their server call so listeners can refresh. Posting, voting and commenting report a
 * reward action to VariableRewardModel. InitializeWithLoginResponse drops every event subscriber
 * and the saved cache, so views must subscribe again after it runs.
 */
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Feed;
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Models.Principles;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models
{
    public class FeedModel
    {
        public event EventHandler<FeedPostWrapper> OnPostDeleted;
        public event EventHandler<FeedPostWrapper> SaveStatusChanged;
        public event EventHandler<FeedPostCommentMsg> OnCommentDeleted;
        public event EventHandler<FeedPostCommentMsg> OnCommentEdited;

        /// <summary>
        /// Single shared instance; the private constructor below keeps other code from creating
        /// another.
        /// </summary>
        public static FeedModel Instance = new FeedModel();

        /// <summary>
        /// Holds -1 until a feed fetch succeeds, then the page size the server last reported; e.g.
        /// a reply with feedPageSize 20 sets it to 20 for every feed type, since all of them share
        /// this one field.
        /// </summary>
        public int FeedPageSize = -1;

        /// <summary>
        /// Maps post id to whether the current user has saved it; an absent id means the state is
        /// unknown, not unsaved.
        /// </summary>
        private Dictionary<long, bool> savedPostsInfo = new Dictionary<long, bool>();

        private FeedModel() { }

        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            // Setting the events to null removes handlers left from an earlier session.
            OnPostDeleted = null;
            SaveStatusChanged = null;
            OnCommentDeleted = null;
            OnCommentEdited = null;

            savedPostsInfo.Clear();
        }

        public bool HasSavedInfo(FeedPostWrapper feedPostWrapper)
        {
            return savedPostsInfo.ContainsKey(feedPostWrapper.Id);
        }

        /// <summary>
        /// Indexes the dictionary directly, so it throws KeyNotFoundException when no entry exists;
        /// check HasSavedInfo or await RetrivePostSavedInfo first.
        /// </summary>
        public bool IsSaved(FeedPostWrapper feedPostWrapper)
        {
            return savedPostsInfo[feedPostWrapper.Id];
        }

        public async Task RetrivePostSavedInfo(FeedPostWrapper feedPostWrapper)
        {
            GetPostSavedInfoRequest request = new GetPostSavedInfoRequest();
            request.postId = feedPostWrapper.Id;

            GetPostSavedInfoResponse response =
                await RestService.Instance.SendRequestToMainServer<GetPostSavedInfoResponse>(GetPostSavedInfoRequest.Url, request);

            // A null reply leaves the cache untouched, so HasSavedInfo stays false for that post.
            if (response != null)
            {
                savedPostsInfo.AddOrOverwrite(feedPostWrapper.Id, response.saved);
            }
        }

        /// <summary>
        /// Uses feed type 4 and records every returned post as saved, so IsSaved works for them
        /// without a separate lookup.
        /// </summary>
        public async Task<List<FeedPostWrapper>> GetSavedPosts(int offset = 0)
        {
            List<FeedPostWrapper> posts = await GetFeedPosts(offset, 4);

            if (posts != null)
            {
                for (int i = 0; i < posts.Count; i++)
                {
                    savedPostsInfo.AddOrOverwrite(posts[i].Id, true);
                }
            }

            return posts;
        }

        /// <summary>
        /// The public feed getters differ only by the type code they pass to GetFeedPosts.
        /// </summary>
        public async Task<List<FeedPostWrapper>> GetNewPostsAsync(int offset = 0)
        {
            return await GetFeedPosts(offset, 1);
        }

        public async Task<List<FeedPostWrapper>> GetPopularPostsAsync(int offset = 0)
        {
            return await GetFeedPosts(offset, 2);
        }

        public async Task<List<FeedPostWrapper>> GetPersonalPostsAsync(int offset = 0)
        {
            return await GetFeedPosts(offset, 3);
        }

        /// <summary>
        /// Shared by every feed query: sends the type code and offset, and asks for habit notes on
        /// every call.
        /// </summary>
        private async Task<List<FeedPostWrapper>> GetFeedPosts(int offset, int type)
        {
            GetFeedPostsRequest request = new GetFeedPostsRequest();
            request.type = type;
            request.offset = offset;
            request.acceptHabitNotes = true;

            GetFeedPostsResponse response =
                await RestService.Instance.SendRequestToMainServer<GetFeedPostsResponse>(GetFeedPostsRequest.Url, request);

            // Returns null when the reply or its post list is missing, and an empty list when the
            // server sends no posts, so callers must handle both.
            if (response != null && response.postMsgs != null)
            {
                FeedPageSize = response.feedPageSize;

                // Each message becomes a wrapper through FeedPostWrapper.GetWrapper, keeping the
                // server's order.
                return response.postMsgs.ConvertAll(FeedPostWrapper.GetWrapper);
            }

            return null;
        }

        public async Task CreateQuotePost(long quoteId, string reflectionText)
        {
            CreateQuotePostRequest request = new CreateQuotePostRequest();
            request.quoteId = quoteId;
            request.reflectionText = reflectionText;

            // The reward action is reported once the request finishes, whatever the response
            // holds.
            await RestService.Instance.SendRequestToMainServer<CreateQuotePostResponse>(CreateQuotePostRequest.Url, request);
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.PostOnFeed);
        }

        public async Task VoteOnPost(FeedPostWrapper feedPostWrapper, int voteFlag)
        {
            // Null wrappers and posts with id 0 are skipped without contacting the server or
            // reporting a reward.
            if (feedPostWrapper == null || feedPostWrapper.Id == 0)
            {
                return;
            }

            VoteOnPostRequest request = new VoteOnPostRequest();
            request.postId = feedPostWrapper.Id;
            request.voteFlag = voteFlag;

            VoteOnPostResponse response =
                await RestService.Instance.SendRequestToMainServer<VoteOnPostResponse>(VoteOnPostRequest.Url, request);

            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.VoteOnFeedPost);
        }

        public async Task CreatePrincipleListPost(PrincipleListWrapper principleListWrapper)
        {
            CreatePrincipleListFeedPostRequest request = new CreatePrincipleListFeedPostRequest();
            request.userPrincipleListId = principleListWrapper.Id;

            await RestService.Instance.SendRequestToMainServer<CreatePrincipleListFeedPostResponse>(CreatePrincipleListFeedPostRequest.Url, request);
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.PostOnFeed);
        }

        /// <summary>
        /// Returns void, so callers cannot await completion; OnPostDeleted is their signal that the
        /// request has finished.
        /// </summary>
        public async void DeletePost(FeedPostWrapper feedPostWrapper)
        {
            DeletePostRequest request = new DeletePostRequest();
            request.feedPostId = feedPostWrapper.Id;

            DeletePostResponse response =
                        await RestService.Instance.SendRequestToMainServer<DeletePostResponse>(DeletePostRequest.Url, request);

            OnPostDeleted?.Invoke(this, feedPostWrapper);

            // For principle-reflection posts, the matching reflection in PrinciplesModel is found
            // by UserPrincipleReflectionId and updated with its own description and false.
            if (feedPostWrapper.PostType == FeedPostWrapper.POST_PRINCIPLE_REFLECTION && feedPostWrapper.PrincipleWrapper != null)
            {
                PrincipleWrapper principleWrapper = PrinciplesModel.Instance.FindPrincipleById(feedPostWrapper.PrincipleWrapper.Id);
                // Stops quietly when the principle is not loaded locally or has no reflections.
                if (principleWrapper == null || principleWrapper.Reflections == null || principleWrapper.Reflections.Count == 0)
                {
                    return;
                }

                PrincipleReflectionWrapper principleReflectionWrapper = principleWrapper.Reflections.Find(r => r.Id == feedPostWrapper.UserPrincipleReflectionId);
                principleReflectionWrapper?.Update(principleReflectionWrapper.Description, false);
            }
        }

        public async Task DeleteComment(FeedPostCommentMsg feedPostCommentMsg)
        {
            DeleteFeedCommentRequest request = new DeleteFeedCommentRequest();
            request.commentId = feedPostCommentMsg.id;
            // Marked deleted before the request, so the local object keeps that flag even if the
            // server call throws.
            feedPostCommentMsg.deleted = true;

            DeleteFeedCommentResponse response =
                        await RestService.Instance.SendRequestToMainServer<DeleteFeedCommentResponse>(DeleteFeedCommentRequest.Url, request);
            
            OnCommentDeleted?.Invoke(this, feedPostCommentMsg);
        }

        public async Task SavePost(FeedPostWrapper feedPostWrapper, bool toSave)
        {
            if (feedPostWrapper == null || feedPostWrapper.Id == 0)
            {
                return;
            }

            // The cache changes before the request, so IsSaved reports the new state at once,
            // while SaveStatusChanged fires only after the reply.
            savedPostsInfo.AddOrOverwrite(feedPostWrapper.Id, toSave);

            SavePostRequest request = new SavePostRequest();
            request.postId = feedPostWrapper.Id;
            request.save = toSave;

            SavePostResponse response =
                await RestService.Instance.SendRequestToMainServer<SavePostResponse>(SavePostRequest.Url, request);
            SaveStatusChanged?.Invoke(this, feedPostWrapper);
        }

        public async Task<FeedPostCommentMsg> PostComment(long postId, string text, int depth = 0, long parentCommentId = 0)
        {
            CreateFeedCommentRequest request = new CreateFeedCommentRequest();
            // depth and parentCommentId default to 0 and are passed through as given.
            request.depth = depth;
            request.text = text;
            request.replyCommentId = parentCommentId;
            request.feedPostId = postId;

            CreateFeedCommentResponse response =
                await RestService.Instance.SendRequestToMainServer<CreateFeedCommentResponse>(CreateFeedCommentRequest.Url, request);

            // The reward is reported before the reply is checked, so a null reply still counts.
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.CommentOnFeed);

            if (response != null)
            {
                return response.commentMsg;
            }

            return null;
        }

        public async Task<GetPostCommentsResponse> GetPostComments(long postId, bool packPost)
        {
            GetPostCommentsRequest request = new GetPostCommentsRequest();
            request.postId = postId;
            request.packPost = packPost;

            // Returns the raw reply, null included; packPost is passed straight to the server.
            GetPostCommentsResponse response =
                await RestService.Instance.SendRequestToMainServer<GetPostCommentsResponse>(GetPostCommentsRequest.Url, request);

            return response;
        }

        public async Task VoteOnComment(FeedPostCommentMsg commentMsg, int voteFlag)
        {
            // commentMsg must not be null: its id is read before any request is sent.
            VoteOnCommentRequest request = new VoteOnCommentRequest();
            request.commentId = commentMsg.id;
            request.voteFlag = voteFlag;

            VoteOnCommentResponse response =
                await RestService.Instance.SendRequestToMainServer<VoteOnCommentResponse>(VoteOnCommentRequest.Url, request);

            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.VoteOnFeedComment);
        }

        public async Task EditComment(FeedPostCommentMsg feedPostCommentMsg, string comment)
        {
            EditCommentRequest request = new EditCommentRequest();
            request.comment = comment;
            request.commentId = feedPostCommentMsg.id;

            // The local text changes before the request, and OnCommentEdited follows once it
            // completes.
            feedPostCommentMsg.comment = comment;

            EditCommentResponse response =
                await RestService.Instance.SendRequestToMainServer<EditCommentResponse>(EditCommentRequest.Url, request);

            OnCommentEdited?.Invoke(this, feedPostCommentMsg);
        }
    }
}
