/*
 * Shows a modal options popup for one feed comment, with edit, delete, share and close actions.
 * The constructor shows edit only when the comment can be edited, and delete only for the
 * comment's owner or an admin. Each action removes the popup first, then deletes, calls the
 * caller's edit callback or shares the comment's link.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Share;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Feed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedCommentOptionsPopup
    {
        private readonly FeedPostCommentMsg commentMsg;
        /// <summary>
        /// Optional; when null, tapping edit only closes the popup.
        /// </summary>
        private readonly Action<FeedPostCommentMsg> onEditCallback;

        public FeedCommentOptionsPopup(FeedPostCommentMsg feedPostCommentMsg,
            Action<FeedPostCommentMsg> onEditCallback = null) {
            InitializeComponent();

            commentMsg = feedPostCommentMsg;
            this.onEditCallback = onEditCallback;
            BtnEdit.IsVisible = feedPostCommentMsg.CanEdit();
            BtnDelete.IsVisible = feedPostCommentMsg.IsMine() || UserModel.Instance.IsAdmin;
            // Runs after both visibility flags are set, so it sees the final set of buttons.
            MoreOptionsHolder.UpdateSeparator();
        }

        public static Task Show(FeedPostCommentMsg feedPostCommentMsg,
            Action<FeedPostCommentMsg> onEditCallback = null) {
            return PopupManager.PushModalAsync(new FeedCommentOptionsPopup(feedPostCommentMsg, onEditCallback), true);
        }

        private void BtnDelete_OnTapped(object sender, EventArgs e) {
            Acr.UserDialogs.UserDialogs.Instance.Confirm(new Acr.UserDialogs.ConfirmConfig {
                OkText = "Yes",
                CancelText = "Not Really",
                Title = "Are you sure that you want to delete this post?",
                OnAction = OnConfirmedToDeletePrinciple
            });
            // Disabled at once so a second tap cannot open another confirmation; it is re-enabled
            // only if the user declines.
            BtnDelete.IsEnabled = false;
        }

        private async void OnConfirmedToDeletePrinciple(bool confirmed) {
            if(confirmed) {
                // The popup is removed before the delete call is awaited.
                await PopupManager.RemovePageAsync(this, true);
                await FeedModel.Instance.DeleteComment(commentMsg);
            } else {
                BtnDelete.IsEnabled = true;
            }
        }

        private async void BtnClose_Clicked(object sender, EventArgs e) {
            await PopupManager.RemovePageAsync(this, true);
        }

        private async void BtnEdit_OnTapped(object sender, EventArgs e) {
            // Disabled before the await to block a second tap while the popup is closing.
            BtnEdit.IsEnabled = false;
            await PopupManager.RemovePageAsync(this, true);
            // Runs only after the popup has been removed.
            onEditCallback?.Invoke(commentMsg);
        }

        private async void OnShareClicked(object sender, EventArgs e) {
            await PopupManager.RemovePageAsync(this, true);
            ShareService.ShareText(commentMsg.GetFeedCommentShareUrl());
        }
    }
}
