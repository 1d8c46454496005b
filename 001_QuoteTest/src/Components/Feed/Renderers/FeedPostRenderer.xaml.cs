/*
 * Renders one feed post from a FeedPostWrapper and handles taps on it. Each time the binding
 * context changes, UpdateView refreshes the header, the title lines, the type badge and the
 * counters. It then shows one body view picked by PostType. Body views are created lazily, added
 * once to PostsHolder and reused, and HideAllOtherBodyViews keeps only the current one visible.
 * The vote handlers change the wrapper's counts and flags in place, redraw the vote row, and then
 * pass the post to FeedModel.
 */
using System;
using System.Runtime.CompilerServices;
using QuoteTest.Components.Feed.Renderers.PostTypes;
using QuoteTest.Components.Popups.AccountInfo;
using QuoteTest.Components.Popups.Feed;
using QuoteTest.Components.Utilities.Image;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable InconsistentNaming

namespace QuoteTest.Components.Feed.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedPostRenderer : ContentView
    {
        /// <summary>
        /// Bindable so a parent can set the row colour used by the principle list body; changes
        /// after that body exists are forwarded in OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty OnePrincipleBackgroundColorProperty = BindableProperty.Create(
            nameof(OnePrincipleBackgroundColor), typeof(Color), typeof(FeedPostRenderer), null, BindingMode.TwoWay);

        public Color OnePrincipleBackgroundColor
        {
            get => (Color) GetValue(OnePrincipleBackgroundColorProperty);
            set => SetValue(OnePrincipleBackgroundColorProperty, value);
        }

        /// <summary>
        /// Read only when a list body is shown, and passed to ListBody on every update rather than
        /// only when the body is created.
        /// </summary>
        public int MaxPrinciplesPreview { get; set; }
        public bool OpenPopupOnTap { get; set; } = true;
        public bool ShowMoreOptionsButton { get; set; } = true;

        public FeedPostRenderer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Has a setter only, so it works as an entry point for a redraw and stores nothing;
        /// BindingContext remains the source of the post that the tap handlers read.
        /// </summary>
        public FeedPostWrapper FeedPostWrapper
        {
            set => UpdateView(value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A context that is not a FeedPostWrapper becomes null, and UpdateView then returns
            // early, so the view keeps showing the previous post.
            FeedPostWrapper = BindingContext as FeedPostWrapper;
        }

        private void UpdateView(FeedPostWrapper feedPostWrapper)
        {
            if (feedPostWrapper == null)
            {
                return;
            }

            // Header, titles and badge come first, then the body, then the vote, comment, user and
            // time rows; every step reads only the wrapper passed in, so the order changes only
            // which children exist at each moment.
            UpdateBackgroundColor(feedPostWrapper);
            UpdateTitleText(feedPostWrapper);
            UpdateTitleBody(feedPostWrapper);
            UpdatePostFame(feedPostWrapper);

            // A PostType outside the POST_ constants creates no body view and hides none, so whatever body was
            // last shown stays visible.
            switch (feedPostWrapper.PostType)
            {
                case FeedPostWrapper.POST_QUOTE:
                    UpdateQuote(feedPostWrapper);
                    break;

                case FeedPostWrapper.POST_PRINCIPLE_LIST:
                    UpdateListBody(feedPostWrapper);
                    break;

                case FeedPostWrapper.POST_PRINCIPLE_REFLECTION:
                    UpdateReflectioBody(feedPostWrapper);
                    break;
                
                case FeedPostWrapper.POST_DISCUSSION:
                    UpdateDiscussionBody(feedPostWrapper);
                    break;
                
                case FeedPostWrapper.POST_HABIT_NOTE:
                    UpdateHabitNoteBody(feedPostWrapper);
                    break;
            }

            UpdateVoteLabel(feedPostWrapper);
            UpdateCommentLabel(feedPostWrapper);
            UpdateUsername(feedPostWrapper);
            UpdateTimeSubmittedLabel(feedPostWrapper);

            // Applied on every update, so changing ShowMoreOptionsButton takes effect at the next
            // rebind.
            BtnMoreOptions.IsVisible = ShowMoreOptionsButton;
        }

        private void UpdateTimeSubmittedLabel(FeedPostWrapper feedPostWrapper)
        {
            TimeSubmittedLabel.Text = TimeUtil.GetPassedTimeForFeedFormat(feedPostWrapper.SubmittedTimestamp);
        }

        /// <summary>
        /// Creates the quote body on first use and reuses it afterwards; rebinding it to the new
        /// wrapper is what refreshes its content.
        /// </summary>
        private void UpdateQuote(FeedPostWrapper feedPostWrapper)
        {
            if (QuoteBody == null)
            {
                QuoteBody = new FeedPostQuoteBody();
                PostsHolder.Children.Add(QuoteBody);
            }

            QuoteBody.BindingContext = feedPostWrapper;
            QuoteBody.IsVisible = true;
            HideAllOtherBodyViews(QuoteBody);
        }

        private void UpdateListBody(FeedPostWrapper feedPostWrapper)
        {
            if (ListBody == null)
            {
                // OnePrincipleBackground is copied only here at creation; later colour changes
                // reach the body through OnPropertyChanged.
                ListBody = new FeedPostPrincipleListBody
                {
                    OnePrincipleBackground = OnePrincipleBackgroundColor
                };
                PostsHolder.Children.Add(ListBody);
            }

            // Set before the binding context on every call, so a changed preview limit reaches an
            // existing body when it is next rebound.
            ListBody.MaxPrinciplesPreview = MaxPrinciplesPreview;
            ListBody.BindingContext = feedPostWrapper;
            ListBody.IsVisible = true;
            HideAllOtherBodyViews(ListBody);
        }

        /// <summary>
        /// Dynamic resource keys are looked up in the app resources and follow later changes to
        /// them; discussions get the same tertiary key as their type badge.
        /// </summary>
        private void UpdateBackgroundColor(FeedPostWrapper feedPostWrapper)
        {
            if (feedPostWrapper.PostType == FeedPostWrapper.POST_DISCUSSION)
            {
                HeaderBox.SetDynamicResource(BackgroundColorProperty, "ReflectTertiaryColor");
                return;
            }
            HeaderBox.SetDynamicResource(BackgroundColorProperty, "DefaultContentBackgroundColor");
        }

        /// <summary>
        /// Used for POST_PRINCIPLE_REFLECTION posts; the body is created once, like the others.
        /// </summary>
        private void UpdateReflectioBody(FeedPostWrapper feedPostWrapper)
        {
            if (PrincipleBody == null)
            {
                PrincipleBody = new FeedPostPrincipleBody();
                PostsHolder.Children.Add(PrincipleBody);
            }

            PrincipleBody.BindingContext = feedPostWrapper;
            PrincipleBody.IsVisible = true;
            HideAllOtherBodyViews(PrincipleBody);
        }

        private void UpdateDiscussionBody(FeedPostWrapper feedPostWrapper)
        {
            if (DiscussionBody == null)
            {
                DiscussionBody = new FeedDiscussionRenderer();
                PostsHolder.Children.Add(DiscussionBody);
            }

            DiscussionBody.BindingContext = feedPostWrapper;
            DiscussionBody.IsVisible = true;
            HideAllOtherBodyViews(DiscussionBody);
        }

        private void UpdateHabitNoteBody(FeedPostWrapper feedPostWrapper)
        {
            if (HabitNoteBody == null)
            {
                HabitNoteBody = new FeedHabitNoteRenderer();
                PostsHolder.Children.Add(HabitNoteBody);
            }

            HabitNoteBody.BindingContext = feedPostWrapper;
            HabitNoteBody.IsVisible = true;
            HideAllOtherBodyViews(HabitNoteBody);
        }

        /// <summary>
        /// Skips bodies that are still null because they were never created, and skips the one just
        /// made visible. Each new body type must be added here, or it stays visible when another
        /// type is shown.
        /// </summary>
        private void HideAllOtherBodyViews(View exclude)
        {
            if (QuoteBody != null && QuoteBody != exclude)
            {
                QuoteBody.IsVisible = false;
            }

            if (ListBody != null && ListBody != exclude)
            {
                ListBody.IsVisible = false;
            }

            if (PrincipleBody != null && PrincipleBody != exclude)
            {
                PrincipleBody.IsVisible = false;
            }

            if (DiscussionBody != null && DiscussionBody != exclude)
            {
                DiscussionBody.IsVisible = false;
            }
            
            if (HabitNoteBody != null && HabitNoteBody != exclude)
            {
                HabitNoteBody.IsVisible = false;
            }
        }

        /// <summary>
        /// Sets the badge text and colour by type. For a reflection the text is the principle's
        /// CoreValue, and a pinned discussion reads "Pinned". An unknown type changes neither, so
        /// the previous badge stays.
        /// </summary>
        private void UpdatePostFame(FeedPostWrapper feedPostWrapper)
        {
            switch (feedPostWrapper.PostType)
            {
                case FeedPostWrapper.POST_QUOTE:
                    PostTypeLabel.Text = "Quote";
                    PostTypeFrame.SetDynamicResource(BackgroundColorProperty, "ReflectSecondaryColor");
                    break;

                case FeedPostWrapper.POST_PRINCIPLE_REFLECTION:
                    PostTypeLabel.Text = feedPostWrapper.PrincipleWrapper.CoreValue;
                    PostTypeFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
                    break;

                case FeedPostWrapper.POST_PRINCIPLE_LIST:
                    PostTypeLabel.Text = "LIST";
                    PostTypeFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryVariant");
                    break;

                case FeedPostWrapper.POST_DISCUSSION:
                    PostTypeLabel.Text = feedPostWrapper.IsPinned ? "Pinned" : "Discussion";
                    PostTypeFrame.SetDynamicResource(BackgroundColorProperty, "ReflectTertiaryColor");
                    break;
                
                case FeedPostWrapper.POST_HABIT_NOTE:
                    PostTypeLabel.Text = "Habit";
                    PostTypeFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryVariant");
                    break;
            }
        }

        /// <summary>
        /// Discussions collapse the title row to height 0 and hide the label; every other type gets
        /// a 20-unit row and text from GenerateTitleText.
        /// </summary>
        private void UpdateTitleText(FeedPostWrapper feedPostWrapper)
        {
            if (feedPostWrapper.PostType != FeedPostWrapper.POST_DISCUSSION)
            {
                TitleTextRowDefinition.Height = new GridLength(20);
                TitleText.IsVisible = true;
                TitleText.Text = GenerateTitleText(feedPostWrapper);
            }
            else
            {
                TitleTextRowDefinition.Height = new GridLength(0);
                TitleText.IsVisible = false;
            }
        }

        private void UpdateTitleBody(FeedPostWrapper feedPostWrapper)
        {
            // The text is set first and only the colour key depends on the type: discussions use
            // DefaultTextColor and every other type uses PageSubTitleColor.
            TitleBody.Text = GenerateTitleBody(feedPostWrapper);
            
            if (feedPostWrapper.PostType == FeedPostWrapper.POST_DISCUSSION)
            {
                TitleBody.SetDynamicResource(Label.TextColorProperty, "DefaultTextColor");
                return;
            }
            
            TitleBody.SetDynamicResource(Label.TextColorProperty, "PageSubTitleColor");
        }

        /// <summary>
        /// Discussions never reach this method, because UpdateTitleText hides the row for them
        /// first; unknown types get an empty string.
        /// </summary>
        private static string GenerateTitleText(FeedPostWrapper feedPostWrapper)
        {
            switch (feedPostWrapper.PostType)
            {
                case FeedPostWrapper.POST_QUOTE:
                    return "Reflection on Quote";

                case FeedPostWrapper.POST_PRINCIPLE_REFLECTION:
                    return "Reflection on my principle";

                case FeedPostWrapper.POST_PRINCIPLE_LIST:
                    return "Here are my principles from my principle list";
                
                case FeedPostWrapper.POST_HABIT_NOTE:
                    return "Reflection on my habit";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Quote, principle and list titles are wrapped in double quotes with a space on each side.
        /// For example, quote text "Be kind" with author "Ann" gives ` "Be kind" by Ann`, and with
        /// an empty author gives ` "Be kind" `.
        /// </summary>
        private static string GenerateTitleBody(FeedPostWrapper feedPostWrapper)
        {
            switch (feedPostWrapper.PostType)
            {
                case FeedPostWrapper.POST_QUOTE:
                    return " \"" + feedPostWrapper.quote.text + "\" " +
                           (!string.IsNullOrEmpty(feedPostWrapper.quote.author) ? "by " + feedPostWrapper.quote.author : "");

                case FeedPostWrapper.POST_PRINCIPLE_REFLECTION:
                    return " \"" + feedPostWrapper.PrincipleWrapper.Title + "\" ";

                case FeedPostWrapper.POST_PRINCIPLE_LIST:
                    return " \"" + feedPostWrapper.PrincipleList.Title + "\" ";
                
                case FeedPostWrapper.POST_DISCUSSION:
                    return feedPostWrapper.PostTitle;

                case FeedPostWrapper.POST_HABIT_NOTE:
                    // A null HabitMsg gives a null label text rather than an exception.
                    return feedPostWrapper.HabitMsg?.name;

                default:
                    return "";
            }
        }

        /// <summary>
        /// Each arrow gets the primary colour when its own flag is set and the placeholder colour
        /// otherwise, so at most one arrow is coloured as long as Upvoted and Downvoted are not
        /// both true.
        /// </summary>
        private void UpdateVoteLabel(FeedPostWrapper feedPostWrapper)
        {
            VoteLabel.Text = feedPostWrapper.NumVotes.ToString();
            VoteUpArrow.SetDynamicResource(IconFontImage.IconColorProperty, feedPostWrapper.Upvoted
                ? "ReflectPrimaryColor"
                : "EditorPlaceholderColor");
            VoteDownArrow.SetDynamicResource(IconFontImage.IconColorProperty, feedPostWrapper.Downvoted
                ? "ReflectPrimaryColor"
                : "EditorPlaceholderColor");
        }

        private void UpdateCommentLabel(FeedPostWrapper feedPostWrapper)
        {
            CommentLabel.Text = feedPostWrapper.NumComments.ToString();
        }

        private void UpdateUsername(FeedPostWrapper feedPostWrapper)
        {
            // Without an owner the label is hidden and its old text and colour are left as they
            // were.
            if (feedPostWrapper.owner == null)
            {
                UserNameLabel.IsVisible = false;
                return;
            }
            
            UserNameLabel.IsVisible = true;
            UserNameLabel.Text = "by " + feedPostWrapper.owner.username;
            // Posts whose owner id matches the signed-in user's id get the variant colour, to mark
            // them as the user's own.
            UserNameLabel.SetDynamicResource(Label.TextColorProperty, feedPostWrapper.owner.id == UserModel.Instance.UserId
                ? "ReflectPrimaryVariant"
                : "DefaultTextColor");
        }
        
        /// <summary>
        /// Toggles an upvote locally before telling FeedModel. Removing an upvote subtracts 1, an
        /// upvote over a downvote adds 2 (for example, -1 becomes 1), and a fresh upvote adds 1.
        /// </summary>
        private void VoteUpArrow_OnTapped(object sender, EventArgs e)
        {
            FeedPostWrapper feedPost = BindingContext as FeedPostWrapper;
            if (feedPost == null)
            {
                return;
            }
            
            if (feedPost.Upvoted)
            {
                feedPost.NumVotes--;
                feedPost.Upvoted = false;
            }
            else
            {
                if (feedPost.Downvoted)
                {
                    feedPost.Downvoted = false;
                    feedPost.NumVotes += 2;
                }
                else
                {
                    feedPost.NumVotes += 1;
                }
                
                feedPost.Upvoted = true;
            }
            
            // Redrawn from the updated wrapper before the call to FeedModel, so the new count
            // shows at once; this handler passes 2 and the down handler passes 3.
            UpdateVoteLabel(feedPost);
            FeedModel.Instance.VoteOnPost(feedPost, 2);
        }
        
        /// <summary>
        /// Changing an upvote to a downvote subtracts 2 (5 becomes 3), removing a downvote adds 1,
        /// and a fresh downvote subtracts 1. After each branch the two flags are never both true.
        /// </summary>
        private void VoteDownArrow_OnTapped(object sender, EventArgs e)
        {
            FeedPostWrapper feedPost = BindingContext as FeedPostWrapper;
            if (feedPost == null)
            {
                return;
            }
            
            if (feedPost.Upvoted)
            {
                feedPost.NumVotes -= 2;
                feedPost.Upvoted = false;
                feedPost.Downvoted = true;
            }
            else
            {
                if (feedPost.Downvoted)
                {
                    feedPost.Downvoted = false;
                    feedPost.NumVotes += 1;
                }
                else
                {
                    feedPost.NumVotes -= 1;
                    feedPost.Downvoted = true;
                }
            }
            
            UpdateVoteLabel(feedPost);
            FeedModel.Instance.VoteOnPost(feedPost, 3);
        }

        private async void BtnMoreOptions_OnTapped(object sender, EventArgs e)
        {
            // Disabled for the whole handler so that repeated taps during the awaits below do not
            // open more than one popup; each exit path turns it back on.
            BtnMoreOptions.IsEnabled = false;

            FeedPostWrapper feedPost = BindingContext as FeedPostWrapper;
            if (feedPost == null)
            {
                BtnMoreOptions.IsEnabled = true;
                return;
            }

            // Saved info is fetched only for other users' posts that FeedModel has no saved info
            // for yet, and it is awaited so the popup opens with that data loaded.
            if (!feedPost.IsMine && !FeedModel.Instance.HasSavedInfo(feedPost))
            {
                await FeedModel.Instance.RetrivePostSavedInfo(feedPost);
            }

            await FeedPostOptionsPopup.Show(feedPost);

            BtnMoreOptions.IsEnabled = true;
        }

        /// <summary>
        /// Opens the full post popup only when OpenPopupOnTap is set; the comment icon handler
        /// below does the same thing.
        /// </summary>
        private async void OnTapped(object sender, EventArgs e)
        {
            if (OpenPopupOnTap && BindingContext is FeedPostWrapper post)
            {
                await FeedPostPopup.ShowPost(post);
            }
        }

        /// <summary>
        /// Compares property names so that only changes to OnePrincipleBackgroundColor are
        /// forwarded, and only once a list body has been created; before that, creation copies the
        /// current value.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (OnePrincipleBackgroundColorProperty.PropertyName == propertyName && ListBody != null)
            {
                ListBody.OnePrincipleBackground = OnePrincipleBackgroundColor;
            }
        }

        private async void OnCommentIconTapped(object sender, EventArgs e)
        {
            if (OpenPopupOnTap && BindingContext is FeedPostWrapper post)
            {
                await FeedPostPopup.ShowPost(post);
            }
        }

        private async void OnUsernameClicked(object sender, EventArgs e)
        {
            FeedPostWrapper wrapper = BindingContext as FeedPostWrapper;
            // We dont want you to view the information of these accounts.
            if (wrapper?.owner != null && wrapper.owner.id != 1L)
            {
                await AccountInfoPopup.Show(wrapper.owner);
            }
        }

        #region View Vars
        
        /// <summary>
        /// All five bodies are null until their post type is first shown; ListBody is typed
        /// concretely so its list-specific properties can be set.
        /// </summary>
        private View QuoteBody;
        private FeedPostPrincipleListBody ListBody;
        private View PrincipleBody;
        private View DiscussionBody;
        private View HabitNoteBody;

        /// <summary>
        /// True removes the shadow and makes the border transparent; false only turns the shadow
        /// back on and leaves BorderColor as it is.
        /// </summary>
        public bool NoShadows
        {
            set
            {
                MainFrame.HasShadow = !value;
                if (value)
                {
                    MainFrame.BorderColor = Color.Transparent;
                }
            }
        }

        /// <summary>
        /// Passes straight through to MainFrame and keeps no value of its own.
        /// </summary>
        public float CornerRadius
        {
            get => MainFrame.CornerRadius;
            set => MainFrame.CornerRadius = value;
        }
        #endregion
    }
}
