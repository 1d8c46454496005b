/*
 * Defines the inbox fetch request and its reply: a list of messages, each with a sender, an
 * optional feed comment and an optional link with a description. messageType holds one of the
 * three integer constants. eInboxMessageType gives those same numbers enum names, so an int
 * messageType can be cast straight to the enum.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using QuoteTest.Scripts.Messages.Feed;

namespace QuoteTest.Scripts.Messages
{
    public class InboxDefinition
    {
        public class InboxMsg
        {
            public long id;
            public long userId;
            /// <summary>
            /// Compared against the constants below; for example, 1 marks a feed comment.
            /// </summary>
            public int messageType;
            public long createdTimestamp;
            public User sender;
            public FeedPostCommentMsg commentMsg;
            public string url;
            public string urlDescription;
        }
        
        public class GetInboxMessagesRequest
        {
            public bool dummyField;
            public static string Url
            {
                get => "/inbox/fetch_all";
            }
        }

        public class GetInboxMessagesResponse
        {
            public List<InboxMsg> messages;
        }

        public const int InboxMessageTypeFeedComment = 1;
        public const int SurveyType = 2;
        public const int Announcement = 3;

        /// <summary>
        /// The same values as the constants above, as the inbox renderer names them.
        /// </summary>
        public enum eInboxMessageType
        {
            COMMENT = InboxMessageTypeFeedComment,
            LINK = SurveyType,
            BROADCAST = Announcement,
        }
    }
}
