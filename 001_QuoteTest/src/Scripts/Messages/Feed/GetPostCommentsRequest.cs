/*
 * Request for a post's comments; packPost is sent as a flag alongside the post id.
 */
using QuoteTest.Scripts.Messages.Feed;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class GetPostCommentsRequest
    {
        public long postId;
        public bool packPost;

        public static string Url => "/feed/post/get_comments";
    }
}
