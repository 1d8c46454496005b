/*
 * Renders one inbox message as a row. When an InboxMsg becomes the binding context, the row's
 * text, elapsed-time label, icon glyph, background colour and button caption are set from the
 * message type and contents. Tapping grays the row, then opens the comment popup or the message
 * url in the in-app browser, and sends an analytics event. A message counts as unread when its
 * creation time is later than InboxModel.Instance.LastTimeViewedInbox.
 */
using System;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using static QuoteTest.Scripts.Messages.InboxDefinition;

using Xamarin.Forms;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Components.Popups.Feed;
using QuoteTest.Scripts.Utilities.Browser;

namespace QuoteTest.Components.Popups.Inbox.Renderers
{
    public partial class InboxMessageRenderer : ContentView
    {
        public InboxMessageRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The `as` cast gives null for a context of any other type, and then no part of the
            // row is updated.
            var message = BindingContext as InboxMsg;

            if (message != null)
            {
                UpdateView(message);
            }
        }

        private void UpdateView(InboxMsg inboxMessage)
        {
            UpdateMessageText(inboxMessage);
            UpdateTimestampMessage(inboxMessage);
            UpdateMessageIcon(inboxMessage);
            UpdateBackgroundColor(inboxMessage);
            UpdateReplyButton(inboxMessage);
        }

        private void UpdateMessageText(InboxMsg inboxMsg)
        {
            // Message types other than these three leave the text as it was.
            switch (inboxMsg.messageType)
            {
                case (int)eInboxMessageType.COMMENT:
                    MessageText.Text = GetCommentMessageText(inboxMsg);
                    break;

                case (int)eInboxMessageType.LINK:
                    MessageText.Text = inboxMsg.urlDescription;
                    break;

                case (int)eInboxMessageType.BROADCAST:
                    MessageText.Text = inboxMsg.urlDescription;
                    break;
            }

        }

        /// <summary>
        /// With no sender and a commentMsg whose parentCommentId is 5, this gives "Someone replied
        /// to your comment."; with parentCommentId 0 it ends "post.".
        /// </summary>
        private string GetCommentMessageText(InboxMsg inboxMsg)
        {
            var sb = new System.Text.StringBuilder();

            if (inboxMsg.sender != null)
            {
                sb.Append(inboxMsg.sender.username);
            }
            else
            {
                sb.Append("Someone");
            }
            sb.Append(" replied to your ");

            if (inboxMsg.commentMsg != null)
            {
                // Only a positive parent id reads as a reply to a comment. Zero or negative ids
                // read as "post.", while the icon below treats any non-zero id as a reply.
                sb.Append(inboxMsg.commentMsg.parentCommentId > 0 ? "comment." : "post.");
            }
            else
            {
                // A missing commentMsg falls back to the comment wording.
                sb.Append("comment.");
            }
            return sb.ToString();
        }


        private void UpdateTimestampMessage(InboxMsg inboxMsg)
        {
            var sb = new System.Text.StringBuilder();
            // The elapsed-time wording comes from TimeUtil, and " ago" is appended to it.
            sb.Append(TimeUtil.GetPassedTimeForFeedFormat(inboxMsg.createdTimestamp));
            sb.Append(" ago");

            TypeAndTimestampMessage.Text = sb.ToString();
        }

        private void UpdateMessageIcon(InboxMsg inboxMsg)
        {
            switch (inboxMsg.messageType)
            {
                case (int)eInboxMessageType.COMMENT:

                    // A missing commentMsg or a zero parent id selects the second glyph.
                    if(inboxMsg.commentMsg != null && inboxMsg.commentMsg.parentCommentId != 0)
                        MessageIcon.Glyph = "\uF28C";
                    else
                        MessageIcon.Glyph = "\uF361";

                    break;
                case (int)eInboxMessageType.LINK:
                    MessageIcon.Glyph = "\uFF4A";
                    break;
                case (int)eInboxMessageType.BROADCAST:
                    MessageIcon.Glyph = "\uF6AF";
                    break;
            }
        }

        private void UpdateBackgroundColor(InboxMsg inboxMsg) 
        {
            // A timestamp strictly newer than the last inbox view gets the default background, and
            // an equal or older one gets gray. Because the colour is a dynamic resource, it
            // follows theme changes.
            MainHolder.SetDynamicResource(
                BackgroundColorProperty, inboxMsg.createdTimestamp > InboxModel.Instance.LastTimeViewedInbox ? "DefaultContentBackgroundColor" : "GrayBackgroundColor") ;
        }

        private void UpdateReplyButton(InboxMsg inboxMsg)
        {
            switch (inboxMsg.messageType)
            {
                case (int)eInboxMessageType.COMMENT:
                    BtnReply.Text = "Reply";
                    break;
                case (int)eInboxMessageType.LINK:
                    BtnReply.Text = "Go";
                    break;
                case (int)eInboxMessageType.BROADCAST:
                    BtnReply.Text = "Visit";
                    break;
                // Unlike the text and icon, unknown types still get a caption.
                default:
                    BtnReply.Text = "View";
                    break;
            }
        }

        async void OnTapped(System.Object sender, System.EventArgs e)
        {
            // The row is grayed before the null check, so it grays even without a message.
            MainHolder.SetDynamicResource(BackgroundColorProperty, "GrayBackgroundColor");

            var inboxMessage = BindingContext as InboxMsg;
            if(inboxMessage == null) return;

            // A comment without commentMsg does nothing beyond the graying.
            if (inboxMessage.messageType == (int)eInboxMessageType.COMMENT && inboxMessage.commentMsg != null)
            {
                await FeedPostPopup.ShowComment(inboxMessage.commentMsg);
                // The event is sent only after the popup task completes.
                AnalyticsTracker.SendEvent("TapOnInboxMessage", "messageType", inboxMessage.messageType.ToString());
            }
            else if (inboxMessage.messageType == (int)eInboxMessageType.BROADCAST || inboxMessage.messageType == (int)eInboxMessageType.LINK)
            {
                // Opening is gated on urlDescription being non-empty, while url is what is passed
                // to the browser.
                if (!String.IsNullOrEmpty(inboxMessage.urlDescription))
                {
                    await InAppBrowser.OpenUrl(inboxMessage.url);
                    AnalyticsTracker.SendEvent("TapOnInboxMessage", "messageType", inboxMessage.messageType.ToString(), "url", inboxMessage.url);
                }
            }

        }
    }
}
