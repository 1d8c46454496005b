/*
 * Shows one feed post with its flattened comment thread in a modal popup and lets the user add,
 * reply to or edit comments. The static Show entry points build the popup from a post wrapper, a
 * post id or a single comment. The constructor starts InitializeAsync through a
 * TaskLoaderNotifier; that method fetches the comments, builds the wrapper when none was given,
 * and binds the list. The reply, edit and teaser handlers share replyToComment and isEditMode to
 * drive the editor, and closing the editor resets both. A FeedModel.OnCommentDeleted subscription
 * swaps the matching row in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using QuoteTest.Components.Feed.Renderers;
using QuoteTest.Components.Popups.Animations;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Rg.Plugins.Popup.Pages;
using Sharpnado.Presentation.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
 
namespace QuoteTest.Components.Popups.Feed
{
    public partial class FeedPostPopup : RPopup
    {
        /// <summary>
        /// Depth-first flat list bound to CommentList. It stays null until InitializeAsync
        /// finishes, which is why every handler checks it first.
        /// </summary>
        private ObservableCollection<FeedPostCommentMsg> dataProvider;
        private bool isEditMode;
        /// <summary>
        /// Target comment for both replying and editing. It is cleared whenever the editor closes,
        /// so the next teaser tap starts a top-level comment.
        /// </summary>
        private FeedPostCommentMsg replyToComment;
        
        public FeedPostWrapper FeedPostWrapper { get; private set; }
        public FeedPostCommentMsg FeedPostCommentMsg { get; private set; }
        /// <summary>
        /// When greater than zero, InitializeAsync loads by this id in preference to the wrapper or
        /// the comment.
        /// </summary>
        public long RequestedPostId { get; private set; }
        public TaskLoaderNotifier<ObservableCollection<FeedPostCommentMsg>> LoaderTask { get; private set; }

        
        /// <summary>
        /// BindingContext is set to this so the XAML can bind LoaderTask. The deletion handler
        /// attached here is detached and reattached by the appearing and disappearing overrides.
        /// </summary>
        private FeedPostPopup(FeedPostWrapper feedPostWrapper, FeedPostCommentMsg feedPostCommentMsg, long postId = 0)
        {
            InitializeComponent();
            this.FeedPostWrapper = feedPostWrapper;
            this.FeedPostCommentMsg = feedPostCommentMsg;
            this.RequestedPostId = postId;
            this.UpdateView();            

            LoadingAnimation.StartLoadingAnimation();
            LoaderTask = new TaskLoaderNotifier<ObservableCollection<FeedPostCommentMsg>>(InitializeAsync, true);

            BindingContext = this;
            TaskLoaderView.TaskLoaderNotifier = LoaderTask;
            FeedModel.Instance.OnCommentDeleted += OnCommentDeleted;
        }
        
        /// <summary>
        /// The handler is also detached in OnDisappearing and attached again in OnAppearing.
        /// FeedModel.Instance keeps a
        /// reference to this popup through the handler, so the finalizer cannot run while the
        /// subscription is still in place.
        /// </summary>
        ~FeedPostPopup()
        {
            FeedModel.Instance.OnCommentDeleted -= OnCommentDeleted;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removing before adding keeps the handler from being attached twice, since the
            // constructor already subscribed it.
            FeedModel.Instance.OnCommentDeleted -= OnCommentDeleted;
            FeedModel.Instance.OnCommentDeleted += OnCommentDeleted;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            FeedModel.Instance.OnCommentDeleted -= OnCommentDeleted;
            // Stops the loading animation started in the constructor.
            LoadingAnimation.EndLoadingAnimation();
        }

        /// <summary>
        /// Deleted comments are replaced in place rather than removed. Assigning by index makes the
        /// ObservableCollection raise a Replace change, so that row is redrawn. If IndexOf returns
        /// -1, nothing happens.
        /// </summary>
        private void OnCommentDeleted(object sender, FeedPostCommentMsg e)
        {
            if (dataProvider == null)
                return;
            
            int index = dataProvider.IndexOf(e);
            
            if(index >= 0)
                dataProvider[index] = e;
        }

        /// <summary>
        /// With no wrapper (opened by id or by comment), the post view stays hidden until
        /// InitializeAsync builds the wrapper from the response.
        /// </summary>
        private void UpdateView()
        {
            if (FeedPostWrapper != null)
            {
                Post.BindingContext = FeedPostWrapper;
                return;
            }

            Post.IsVisible = false;
        }

        
        public static Task ShowPost(FeedPostWrapper feedPostWrapper)
        {
            return Show(feedPostWrapper, null, 0);
        }

        public static Task ShowPost(long postId)
        {
            return Show(null, null, postId);
        }

        public static Task ShowComment(FeedPostCommentMsg feedPostCommentMsg)
        {
            return Show(null, feedPostCommentMsg, 0);
        }
        
        /// <summary>
        /// Each public entry point supplies only one of the wrapper, the comment or a nonzero post
        /// id.
        /// </summary>
        private static Task Show(FeedPostWrapper feedPostWrapper, FeedPostCommentMsg feedPostCommentMsg, long postId = 0)
        {
            return PopupManager.PushModalAsync(new FeedPostPopup(feedPostWrapper, feedPostCommentMsg, postId));
        }




        /// <summary>
        /// Children are laid out at the fixed design width and then scaled to the real width. On
        /// iOS, a 414 wide page with a 375 design width shifts x by 19.5 to centre the content, and
        /// the safe-area insets are cut from the top and bottom.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == Device.iOS)
            {
                Thickness safeArea = this.On<iOS>().SafeAreaInsets();
                double diff = width - ViewUtility.MadeForWidth;
                x += diff * 0.5;
                y += safeArea.Top;
                height -= safeArea.Bottom + safeArea.Top;
            }

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            // MainHolder is scaled horizontally, while TopHolder and AddCommentFrame are scaled
            // vertically by the same factor.
            MainHolder.ScaleX = scale;
            TopHolder.ScaleY = scale;
            AddCommentFrame.ScaleY = scale;
        }
        
        private void BtnCloseCommentEditor_OnTapped(object sender, EventArgs e)
        {
            CommentEditorHolder.IsVisible = false;
            Teaser.IsVisible = true;
            CommentEditor.Text = null;

            replyToComment = null;
            isEditMode = false;
        }

        /// <summary>
        /// Opens the editor. In edit mode it prefills the editor with the target comment's text;
        /// otherwise it keeps whatever text is already there.
        /// </summary>
        private void OnTeaserTapped(object sender, EventArgs e)
        {
            CommentEditorHolder.IsVisible = true;
            Teaser.IsVisible = false;

            CommentEditor.Focus();

            if (isEditMode && replyToComment != null)
            {
                CommentEditor.Text = replyToComment.comment;
            }

            AddCommentTitle.Text = isEditMode ? "Editing comment..." : "Commenting on the post...";
            
            UpdateCommentButton();
        }
        
        private void UpdateCommentButton()
        {
            // The first check guards Trim against null text, so whitespace-only text keeps the
            // button disabled.
            BtnPostComment.IsEnabled = !String.IsNullOrEmpty(CommentEditor.Text) && !String.IsNullOrEmpty(CommentEditor.Text.Trim());
            BtnPostComment.Text = isEditMode ? "Save" : "Reply";
        }


        private void CommentEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateCommentButton();
        }

        private async void BtnPostComment_Clicked(object sender, EventArgs e)
        {
            // Disabling the button blocks a second submission while the request is awaited.
            // Closing the editor afterwards resets the reply and edit state.
            BtnPostComment.IsEnabled = false;
            if (isEditMode == false)
            {
                await SendNewComment();
            }
            else
            {
                await SendEditComment();
            }
            
            BtnCloseCommentEditor_OnTapped(this, EventArgs.Empty);
        }

        private async Task SendNewComment()
        {
            // A top-level comment sends reply id 0 and depth 0. A reply to a depth 1 comment sends
            // the parent's id and depth 2.
            long replyId = replyToComment != null ? replyToComment.id : 0;
            int depth = replyToComment != null ? replyToComment.depth + 1 : 0;
            FeedPostCommentMsg commentMsg = await FeedModel.Instance.PostComment(FeedPostWrapper.Id, CommentEditor.Text.Trim(), depth, replyId);
            BtnPostComment.IsEnabled = true;
            FeedPostWrapper.OnCommentAdded();
            Post.FeedPostWrapper = FeedPostWrapper;
            if (dataProvider != null && commentMsg != null)
            {
                int index = 0;
                // A new top-level comment goes first in the list, and a reply goes right after its
                // parent. If the parent is missing, IndexOf gives -1, plus 1 is 0, and Math.Max
                // keeps the index at zero or above.
                if (replyToComment != null)
                {
                    index = dataProvider.IndexOf(replyToComment) + 1;
                }
                dataProvider.InsertSafe(Math.Max(0, index), commentMsg);
            }
        }
        private async Task SendEditComment()
        {
            // After the edit is sent, the comment is flagged as edited and reassigned at its own
            // index so the list redraws that row.
            await FeedModel.Instance.EditComment(replyToComment, CommentEditor.Text.Trim());
            replyToComment.edited = true;

            if (dataProvider == null)
                return;

            int index = dataProvider.IndexOf(replyToComment);

            if (index >= 0)
                dataProvider[index] = replyToComment;
        }

        private async Task<ObservableCollection<FeedPostCommentMsg>> InitializeAsync()
        {
            // The 600 ms delay runs alongside the request, so the loader shows for at least that
            // long.
            Task delay = Task.Delay(600);
            Task<GetPostCommentsResponse> responseTask = null;
            
            // The post id comes from RequestedPostId first, then from the wrapper's Id, and
            // otherwise from the comment's postId.
            if (RequestedPostId > 0)
            {
                responseTask = FeedModel.Instance.GetPostComments(RequestedPostId, true);
            }
            else
            {
                if (FeedPostWrapper != null)
                    responseTask = FeedModel.Instance.GetPostComments(FeedPostWrapper.Id, false);
                else
                    responseTask = FeedModel.Instance.GetPostComments(FeedPostCommentMsg.postId, true);
            }
            
            await Task.WhenAll(delay, responseTask);

            // Reading Result cannot block here because WhenAll has already completed both tasks.
            GetPostCommentsResponse response = responseTask?.Result;
            
            List<FeedPostCommentMsg> commentMsgs = new List<FeedPostCommentMsg>();
            // With a null response or no comments, the list ends up empty. The wrapper then stays
            // null, which hides AddCommentFrame below.
            if (response != null && response.comments != null)
            {
                if (FeedPostWrapper == null)
                {
                    FeedPostWrapper = FeedPostWrapper.GetWrapper(response.feedPostMsg);
                    Post.BindingContext = FeedPostWrapper;
                    Post.IsVisible = true;
                }

                for (int i = 0; i < response.comments.Count; i++)
                {
                    BuildCommentsTree(response.comments[i], commentMsgs);
                }
            }

            dataProvider = new ObservableCollection<FeedPostCommentMsg>(commentMsgs);
            
            // When opened from a comment, the popup finds that comment in the flattened list and
            // scrolls to it on the main thread.
            if (FeedPostCommentMsg != null)
            {
                int foundIndex = dataProvider.FindIndex(p => p.id == FeedPostCommentMsg.id);
                if (foundIndex >= 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ScrollToComment(foundIndex);
                    });
                }
            }

            AddCommentFrame.IsVisible = FeedPostWrapper != null;

            // The bottom margin offsets the scaled header and footer. At ScaleY 1 the delta terms
            // cancel and the margin equals teaser. At ScaleY 0.9 with a height of 500, delta is
            // 450, and 450 × 0.9 − 450 = −45, which is added to teaser / 0.9.
            double teaser = this.Teaser.HeightRequest + this.FooterHolder.HeightRequest - AddCommentFrame.CornerRadius;
            double delta = this.TaskLoaderView.Height * this.TopHolder.ScaleY;
            double rightSide = delta * this.TopHolder.ScaleY - delta + teaser / this.TopHolder.ScaleY;

            this.TaskLoaderView.Margin = new Thickness(0, 0, 0, rightSide);

            CommentList.ItemsSource = dataProvider;

            return dataProvider;
        }


        /// <summary>
        /// The first 200 ms pause lets the list settle before scrolling, and the second lets the
        /// target row appear before its renderer is looked up. If GetElement returns no
        /// FeedCommentRenderer, the comment is not marked as seen.
        /// </summary>
        private async void ScrollToComment(int commentIndex)
        {
            await Task.Delay(200);
            CommentList.ScrollToImplementation(commentIndex, -1, ScrollToPosition.MakeVisible, true);
            await Task.Delay(200);
            FeedPostCommentMsg comment = dataProvider[commentIndex];
            if (CommentList.GetElement(comment) is FeedCommentRenderer commentRender)
            {
                commentRender.OnCommentSeen();
            }
        }

        /// <summary>
        /// Sets the reply target and opens the editor. isEditMode is still false here because
        /// closing the editor always resets it.
        /// </summary>
        private void FeedCommentRenderer_OnReplyClicked(object sender, FeedPostCommentMsg e)
        {
            replyToComment = e;
            OnTeaserTapped(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pre-order walk that adds each parent before its reply subtrees. For example, A with
        /// replies B (which has reply C) and D yields A, B, C, D. A null myComments ends that
        /// branch.
        /// </summary>
        private void BuildCommentsTree(FeedPostCommentMsg rootPost, List<FeedPostCommentMsg> commentMsgs)
        {
            commentMsgs.Add(rootPost);
            if (rootPost.myComments == null)
                return;
            for (int i = 0; i < rootPost.myComments.Count; i++)
            {
                BuildCommentsTree(rootPost.myComments[i], commentMsgs);
            }
        }

        
        /// <summary>
        /// Passed as the edit callback to FeedCommentOptionsPopup, and switches the editor into
        /// save mode for the chosen comment.
        /// </summary>
        private void OnEditComment(FeedPostCommentMsg feedPostCommentMsg)
        {
            replyToComment = feedPostCommentMsg;
            isEditMode = true;
            OnTeaserTapped(this, EventArgs.Empty);
        }

        private async void FeedCommentRenderer_OnMoreOptionsClicked(object sender, FeedPostCommentMsg e)
        {
            await FeedCommentOptionsPopup.Show(e, OnEditComment);
        }
        
        /// <summary>
        /// A swipe closes the popup, which in turn runs OnDisappearing and detaches the deletion
        /// handler.
        /// </summary>
        private async void OnPopupSwiped(object sender, SwipedEventArgs e)
        {
            await PopupManager.RemovePageAsync(this);
        }
    }
}
