/*
 * Response holding the comment list and the post message itself.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Feed;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class GetPostCommentsResponse
    {
        public List<FeedPostCommentMsg> comments;
        public FeedPostMsg feedPostMsg;
    }
}
