/*
 * Shows one feed comment bound through BindingContext, and refreshes every label, colour, column
 * width and footer state from that message whenever the context changes. The vote arrow handlers
 * change the bound message's vote count and flag in place, redraw the vote display, then pass the
 * vote to FeedModel. Reply and more-options taps are not handled here: they are raised as events
 * carrying the bound message, so the hosting view decides what to do.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Components.Popups.AccountInfo;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Image;

namespace QuoteTest.Components.Feed.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedCommentRenderer : ContentView
    {
        public FeedCommentRenderer ()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// Both events pass the bound message, or null if the context is not a FeedPostCommentMsg;
        /// subscribers should check for null.
        /// </summary>
        public event EventHandler<FeedPostCommentMsg> OnReplyClicked;
        public event EventHandler<FeedPostCommentMsg> OnMoreOptionsClicked;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null or differently typed context leaves the previous content on screen, because
            // none of the Update methods run.
            FeedPostCommentMsg feedPostCommentMsg = BindingContext as FeedPostCommentMsg;
            if (feedPostCommentMsg == null)
                return;
            
            UpdateUsernameLabel(feedPostCommentMsg);
            UpdateCommentText(feedPostCommentMsg);
            UpdateVotes(feedPostCommentMsg);
            UpdateDepth(feedPostCommentMsg);
            UpdateSeparator(feedPostCommentMsg);
            UpdateSubmittedLabel(feedPostCommentMsg);
            UpdateMoreOptionsButton(feedPostCommentMsg);
            UpdateFooter(feedPostCommentMsg);
        }

        private void UpdateUsernameLabel(FeedPostCommentMsg commentMsg)
        {
            // A missing owner gives an empty name in the default colour; the highlight colour
            // applies only when the owner id matches the signed-in user.
            UsernameLabel.Text = (commentMsg.owner != null) ? commentMsg.owner.username : "";
            UsernameLabel.SetDynamicResource(Label.TextColorProperty,
                (commentMsg.owner != null && commentMsg.owner.id == UserModel.Instance.UserId)
                    ? "ReflectPrimaryVariant"
                    : "DefaultTextColor");
        }

        private void UpdateCommentText(FeedPostCommentMsg feedPostCommentMsg)
        {
            if (!feedPostCommentMsg.deleted)
            {
                CommentText.Text = feedPostCommentMsg.comment;
                CommentText.FontAttributes = FontAttributes.None;
            }
            else
            {
                // Deleted comments hide the stored text behind a fixed italic placeholder; the
                // other branch resets the font so a recycled view does not stay italic.
                CommentText.Text = "[comment was removed by user]";
                CommentText.FontAttributes = FontAttributes.Italic;
            }
        }

        private void UpdateSubmittedLabel(FeedPostCommentMsg feedPostCommentMsg)
        {
            // An asterisk after the relative time marks an edited comment.
            TimeSubmittedLabel.Text = TimeUtil.GetPassedTimeForFeedFormat(
                feedPostCommentMsg.submittedTimestamp
            ) + ((feedPostCommentMsg.edited) ? "*" : "");
        }

        private void UpdateSeparator(FeedPostCommentMsg feedPostCommentMsg)
        {
            // Only top-level comments, at depth 0, show the separator line.
            Separator.IsVisible = (feedPostCommentMsg.depth == 0);
        }

        private void UpdateMoreOptionsButton(FeedPostCommentMsg feedPostCommentMsg)
        {
            BtnMoreOptions.IsVisible = !feedPostCommentMsg.deleted;
        }

        private void UpdateVotes(FeedPostCommentMsg feedPostCommentMsg)
        {
            VoteLabel.Text = feedPostCommentMsg.numVotes.ToString();
            // The arrow colours come from DidIUpvote and DidIDownote on the message, so they
            // follow whatever voteFlag the tap handlers last set.
            VoteUpArrow.SetDynamicResource(
                IconFontImage.IconColorProperty,
                (feedPostCommentMsg.DidIUpvote()) ? "ReflectPrimaryColor" : "EditorPlaceholderColor"
            );
            VoteDownArrow.SetDynamicResource(
                IconFontImage.IconColorProperty,
                (feedPostCommentMsg.DidIDownote()) ? "ReflectPrimaryColor" : "EditorPlaceholderColor"
            );
        }

        private void UpdateDepth(FeedPostCommentMsg feedPostCommentMsg)
        {
            // Depth is capped, then the two star columns share maxContentLenght. For example, with
            // maxDepth 4 and maxContentLenght 20, depth 6 becomes 4 and the columns are 4* and
            // 16*, so the indent takes 4/20 of the width.
            int depth = Math.Min(feedPostCommentMsg.depth, AppMechanics.Instance.feedSettings.maxDepth);
            int content = AppMechanics.Instance.feedSettings.maxContentLenght - depth;

            DepthColumn.Width = new GridLength(depth, GridUnitType.Star);
            ContentColumn.Width = new GridLength(content, GridUnitType.Star);
        }  

        private void UpdateFooter(FeedPostCommentMsg feedPostCommentMsg)
        {
            // Deleted comments disable the footer, dim both arrows to half opacity and hide reply.
            if (!feedPostCommentMsg.deleted)
            {
                Footer.IsEnabled = true;
                VoteDownArrow.Opacity = VoteUpArrow.Opacity = 1;
                ReplyHolder.IsVisible = true;
            }
            else
            {
                Footer.IsEnabled = false;
                VoteDownArrow.Opacity = VoteUpArrow.Opacity = 0.5;
                ReplyHolder.IsVisible = false;
            }
        }

        private void VoteUpArrow_OnTapped(object sender, EventArgs e)
        {
            FeedPostCommentMsg feedPostCommentMsg = BindingContext as FeedPostCommentMsg;
            if (feedPostCommentMsg == null)
                return;
            
            // The vote count changes by the net effect of the tap. With numVotes 5, a tap that
            // removes an existing upvote gives 4 and flag 0. Switching from a downvote gives 7,
            // and a fresh upvote gives 6.
            if (feedPostCommentMsg.DidIUpvote())
            {
                feedPostCommentMsg.numVotes--;
                feedPostCommentMsg.voteFlag = 0;
            }
            else if (feedPostCommentMsg.DidIDownote())
            {
                feedPostCommentMsg.voteFlag = 2;
                feedPostCommentMsg.numVotes += 2;
            }
            else
            {
                feedPostCommentMsg.voteFlag = 2;
                feedPostCommentMsg.numVotes++;
            }

            // The screen is updated from the local change before FeedModel is called, and the
            // value 2 is passed whatever the branch, including when the tap cancels.
            UpdateVotes(feedPostCommentMsg);
            FeedModel.Instance.VoteOnComment(feedPostCommentMsg, 2);
        }

        private void VoteDownArrow_OnTapped(object sender, EventArgs e)
        {
            FeedPostCommentMsg feedPostCommentMsg = BindingContext as FeedPostCommentMsg;
            if (feedPostCommentMsg == null)
                return;

            // This mirrors the up handler. With numVotes 5, switching from an upvote gives 3 and
            // flag 3. Removing an existing downvote gives 6 and flag 0, and a fresh downvote gives
            // 4.
            if (feedPostCommentMsg.DidIUpvote())
            {
                feedPostCommentMsg.numVotes -= 2;
                feedPostCommentMsg.voteFlag = 3;
            }
            else if (feedPostCommentMsg.DidIDownote())
            {
                feedPostCommentMsg.voteFlag = 0;
                feedPostCommentMsg.numVotes += 1;
            }
            else
            {
                feedPostCommentMsg.voteFlag = 3;
                feedPostCommentMsg.numVotes--;
            }

            UpdateVotes(feedPostCommentMsg);
            // The value 3 is passed whatever the branch taken.
            FeedModel.Instance.VoteOnComment(feedPostCommentMsg, 3);
        }

        private void OnReplyTapped(object sender, EventArgs e)
        {
            OnReplyClicked?.Invoke(this, BindingContext as FeedPostCommentMsg);
        }

        private void BtnMoreOptions_OnTapped(object sender, EventArgs e)
        {
            OnMoreOptionsClicked?.Invoke(this, BindingContext as FeedPostCommentMsg);
        }

        public void OnCommentSeen()
        {
            // The current background is read before the highlight resource replaces it, so the
            // animation can return to it.
            Color preViewColor = MainHolder.BackgroundColor;
            MainHolder.SetDynamicResource(VisualElement.BackgroundColorProperty, "ReflectPrimaryVariant");
            
            AnimationUtils.ChangeBackgroundColorTo(
                MainHolder,
                preViewColor
            );
        }

        /// <summary>
        /// Nothing opens when the context or its owner is null.
        /// </summary>
        private async void OnUsernameTapped(object sender, EventArgs e)
        {
            FeedPostCommentMsg commentMsg = BindingContext as FeedPostCommentMsg;
            if (commentMsg != null)
            {
	            if (commentMsg.owner != null)
    	            await AccountInfoPopup.Show(commentMsg.owner);
            }
        }
    }
}
