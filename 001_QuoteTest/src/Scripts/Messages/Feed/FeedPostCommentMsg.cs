/*
 * A feed comment as sent by the server, with nested replies in myComments. Its helpers check the
 * viewer's vote, ownership and edit window, and build a share link.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Share;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class FeedPostCommentMsg
    {
        public long id;
        public long postId;
        public int numVotes;
        public string comment;
        public User owner;
        public long parentCommentId;
        public int depth;
        public int voteFlag;
        public long submittedTimestamp;
        public bool deleted;
        public bool edited;
        public List<FeedPostCommentMsg> myComments;

        public bool DidIUpvote()
        {
            return voteFlag == FeedPostWrapper.VoteUpFlag;
        }

        public bool DidIDownote()
        {
            return voteFlag == FeedPostWrapper.VoteDownFlag;
        }

        /// <summary>
        /// False when owner is missing, so ownerless comments are never editable.
        /// </summary>
        public bool IsMine()
        {
            return owner != null && owner.id == UserModel.Instance.UserId;
        }

        public bool CanEdit()
        {
            if (!IsMine())
            {
                return false;
            }

            // Compares submittedTimestamp with TimeUtil.UtcNow in milliseconds. With a 2-hour
            // window, a comment stays editable up to 7,200,000 ms after submission, inclusive.
            // AppMechanics must be loaded first.
            return submittedTimestamp + TimeSpan.FromHours(AppMechanics.AppMechanics.Instance.feedSettings.editWindowInHours).TotalMilliseconds >= TimeUtil.UtcNow();
        }

        public string GetFeedCommentShareUrl()
        {
            // Joins the base URL with the hashed post id, a slash and the hashed comment id.
            return SettingsModel.Instance.DynamicSettings.FeedCommentShareUrl + ShareService.ConvertIdToHash(postId) + "/" + ShareService.ConvertIdToHash(id);
        }
    }
}
