/*
 * Displays one quote card and handles what the user does on it: liking by tap or double tap,
 * sharing, expanding long text, opening the author's playlist and opening the quote radio. Setting
 * Quote, either directly or through a BindingContext that is a Quote, calls UpdateQuoteView. That
 * method fills the labels, binds the text and icon colours to a theme resource key, sets
 * visibility from the component's flags and SettingsModel, and ends with UpdateBackground. Like
 * state is read from PlaylistsModel and changed through QuotesModel, so the view is refreshed
 * after each like or unlike.
 */
#pragma warning disable CA1416
using Newtonsoft.Json.Linq;
using Plugin.StoreReview;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Components.Popups.Quotes.Share;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Payments;
using static QuoteTest.Scripts.Payments.GoPremiumReasonsExtensions;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static QuoteTest.Scripts.Utilities.Analytics.UserInteractionAnalyticTracking;

namespace QuoteTest.Components.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuoteComponent : ContentView
    {
        #region Fields

        /// <summary>
        /// The expand button shows only for text longer than this many characters, and only while
        /// ShareButtonVisible is true. For example, 501 characters shows it and 500 does not.
        /// </summary>
        private const int SHOW_EXPAND_LENGTH = 500;

        private Quote quote;

        public event EventHandler OnBtnMoreOptionsClickedHandler;

        public event EventHandler OnBtnExpandHandler;

        /// <summary>
        /// Each of these bindable properties defaults to true, and its change callback writes the
        /// new value through the matching CLR property onto a child control, which is how a XAML
        /// binding reaches the control.
        /// </summary>
        public static readonly BindableProperty LikeButtonVisibleProperty =
            BindableProperty.Create(
                nameof(LikeButtonVisible),
                typeof(bool),
                typeof(QuoteComponent),
                true,
                BindingMode.TwoWay,
                null,
                LikeButtonVisiblePropertyChanged);

        public static readonly BindableProperty ShareButtonVisibleProperty =
            BindableProperty.Create(
                nameof(ShareButtonVisible),
                typeof(bool),
                typeof(QuoteComponent),
                true,
                BindingMode.TwoWay,
                null,
                ShareButtonVisiblePropertyChanged);

        public static readonly BindableProperty MoreOptionsButtonVisibleProperty =
            BindableProperty.Create(
                nameof(MoreOptionsButtonVisible),
                typeof(bool),
                typeof(QuoteComponent),
                true,
                BindingMode.TwoWay,
                null,
                MoreOptionsButtonVisiblePropertyChanged);

        public static readonly BindableProperty AuthorClickableProperty =
            BindableProperty.Create(
                nameof(AuthorClickable),
                typeof(bool),
                typeof(QuoteComponent),
                true,
                BindingMode.TwoWay,
                null,
                AuthorClickablePropertyChanged);

        public const int SpecialBackgroundModder = 14;

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes BtnLike.IsVisible directly, not LikeButtonVisibleProperty, so a value
        /// set from code is not seen by bindings. It also gates double-tap liking and the likes
        /// label.
        /// </summary>
        public bool LikeButtonVisible
        {
            get => BtnLike.IsVisible;
            set => BtnLike.IsVisible = value;
        }

        public bool WatermarkVisible
        {
            get => WatermarkHolder.IsVisible;
            set => WatermarkHolder.IsVisible = value;
        }

        public bool ShareButtonVisible
        {
            get => BtnShare.IsVisible;
            set => BtnShare.IsVisible = value;
        }

        /// <summary>
        /// Read only in UpdateQuoteView, so a change shows on the next refresh. The underline also
        /// needs the ShowQuoteAuthorUnderline setting.
        /// </summary>
        public bool AuthorUnderlineVisible { get; set; }

        public View AuthorOccupationHolder => AuthorOccupation;

        /// <summary>
        /// Like AuthorUnderlineVisible, it takes effect only when UpdateQuoteView next runs.
        /// </summary>
        public bool HideAuthorOccupation { get; set; }

        public float CornerRadis
        {
            get => QuoteFrame.CornerRadius;
            set => QuoteFrame.CornerRadius = value;
        }

        public bool MoreOptionsButtonVisible
        {
            get => BtnMoreOptions.IsVisible;
            set => BtnMoreOptions.IsVisible = value;
        }

        /// <summary>
        /// Maps to AuthorHolder.IsEnabled, the element whose animation and author lookup
        /// OnAuthorClicked drives.
        /// </summary>
        public bool AuthorClickable
        {
            get => AuthorHolder.IsEnabled;
            set => AuthorHolder.IsEnabled = value;
        }

        /// <summary>
        /// Defaults to true. The radio icon also needs quote.radioEnabled to be true.
        /// </summary>
        public bool QuoteRadioVisible { get; set; } = true;

        public Quote Quote
        {
            get => quote;
            // Every assignment re-renders, even when the same quote is assigned again.
            // UpdateQuoteView reads the quote's members, so a non-null quote is expected.
            set
            {
                this.quote = value;
                this.UpdateQuoteView();
            }
        }

        public FFImageLoading.Forms.CachedImage BackgroundImage => this.Image;

        public View ContentHolder => layoutHolder;

        public Label LikesLabel => LblLikes;

        #endregion

        #region Constructors

        public QuoteComponent()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The four callbacks work the same way: cast the bindable to QuoteComponent, cast newValue
        /// to bool and forward it to the matching property.
        /// </summary>
        private static void LikeButtonVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sender = (QuoteComponent)bindable;
            var visible = (bool)newValue;
            sender.LikeButtonVisible = visible;
        }

        private static void ShareButtonVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sender = (QuoteComponent)bindable;
            var visible = (bool)newValue;
            sender.ShareButtonVisible = visible;
        }

        private static void MoreOptionsButtonVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sender = (QuoteComponent)bindable;
            var visible = (bool)newValue;
            sender.MoreOptionsButtonVisible = visible;
        }

        private static void AuthorClickablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sender = (QuoteComponent)bindable;
            var visible = (bool)newValue;
            sender.AuthorClickable = visible;
        }

        /// <summary>
        /// Plays the click animation, then opens the share popup modally with the current quote.
        /// </summary>
        private async void OnShareButtonClicked(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(sender as Image);

            await PopupManager.PushModalAsync(new ShareQuotePopup() { Quote = quote }, true);
        }

        /// <summary>
        /// A double tap likes only while the like button is visible. It is tracked as a DoubleTap
        /// and then runs the same toggle as a tap, so double-tapping a liked quote unlikes it.
        /// </summary>
        void OnDoubleTap(object sender, EventArgs e)
        {
            if (!LikeButtonVisible) { return; }

            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.DoubleTap, InteractiveElement.LikeQuote);

            OnLikeButtonClickedImpl(sender, e);
        }

        /// <summary>
        /// Tracks the interaction as a Tap, then delegates to the shared toggle.
        /// </summary>
        private async void OnLikeButtonClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, InteractiveElement.LikeQuote);

            OnLikeButtonClickedImpl(sender, e);
        }

        /// <summary>
        /// Toggles the like state. For a quote that is not yet liked, it likes the quote only when
        /// QuotesModel allows another like. Otherwise a user without premium goes into the
        /// go-premium flow and a premium user sees a limit toast. Both of those paths return early,
        /// with no refresh and no tracking. After a like or an unlike, the view is refreshed and
        /// UserActionTracker.LikeQuote is called, for unlikes too.
        /// </summary>
        private async void OnLikeButtonClickedImpl(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(this.layoutHolder);

            // if this quote is not liked yet
            if (!PlaylistsModel.Instance.IsLiked(Quote))
            {
                if (QuotesModel.Instance.CanLikeQuote)
                {
                    QuotesModel.Instance.LikeQuote(Quote);
                }
                else
                {
                    if (!UserModel.Instance.HasUnlockedAllFeatures)
                    {
                        GoPremiumReason.LikeQuote.ClickedLockedContent();
                    }
                    else
                    {
                        await PopupManager.PushModalAsync(new Toast("You reached maximum number of liked wisdoms!", "\uF341"));
                    }
                    return;
                }
            }
            else // if is liked
            {
                QuotesModel.Instance.UnlikeQuote(Quote);
            }

            this.UpdateQuoteView();

            UserActionTracker.LikeQuote(quote);
        }

        /// <summary>
        /// Only a Quote binding context is taken up. Any other context leaves the current quote in
        /// place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext is Quote quote)
            {
                this.Quote = quote;
            }
        }

        /// <summary>
        /// Raises the event with this component as sender, so subscribers get the component rather
        /// than the tapped button.
        /// </summary>
        public void OnBtnMoreOptionsClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, InteractiveElement.MoreOptionsQuote);

            OnBtnMoreOptionsClickedHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Raises OnBtnExpandHandler before the popup opens. PushModalAsync is not awaited, so the
        /// method returns before the popup appears.
        /// </summary>
        public void OnBtnExpandClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, InteractiveElement.ExpandQuote);

            AnimationUtils.ButtonClickAnimation(BtnExpand);
            // ExpandQuotePopup receives the quote itself and fills its own views from it.
            this.OnBtnExpandHandler?.Invoke(this, e);
            // If we assign values to components and then send it in popup to show,  it makes weird look, so I just pass the data to popup than assign in there
            PopupManager.PushModalAsync(new ExpandQuotePopup(quote), true);
        }

        public void UpdateQuoteView()
        {
            // Liked status picks the resource key for all text and icon colours, and the heart
            // colour below.
            bool isLiked = PlaylistsModel.Instance.IsLiked(Quote);
            string textColor = isLiked ? "QuoteLikedTextColor" : "QuoteTextColor";
            this.UpdateViewByProperties(textColor);

            this.Text.Text = Quote.text;
            this.Author.Text = Quote.GetAuthorTextStyled();

            (this.BtnLike.Source as FontImageSource).Color = isLiked ? Color.Red : this.Text.TextColor;

            // Builds the count text: 0 likes gives an empty string, 1 gives "1 like", 5 gives "5
            // likes".
            this.LblLikes.Text = Quote.likes > 0 ? Quote.likes.ToString() + (quote.likes > 1 ? " likes" : " like") : string.Empty;
            // The count shows only if the like button is visible, settings are initialized and the
            // HideQuoteLikes setting is off.
            this.LblLikes.IsVisible = LikeButtonVisible && SettingsModel.Instance.Initialized && !SettingsModel.Instance.DynamicSettings.HideQuoteLikes;

            // When the text is null, the null-conditional comparison gives false, so the expand
            // button stays hidden.
            this.BtnExpand.IsVisible = ShareButtonVisible && Quote.text?.Length > SHOW_EXPAND_LENGTH;

            this.AuthorOccupation.Text = quote.authorOccupation;

            // Occupation shows only when it is not hidden by the flag, is non-empty and is enabled
            // in UI settings.
            this.AuthorOccupation.IsVisible = !HideAuthorOccupation && !string.IsNullOrEmpty(quote.authorOccupation) && SettingsModel.Instance.DynamicSettings.UISettings.ShowAuthorOccupations;

            this.QuoteRadio.IsVisible = QuoteRadioVisible && quote.radioEnabled;

            if (this.AuthorUnderlineVisible && SettingsModel.Instance.DynamicSettings.UISettings.ShowQuoteAuthorUnderline)
            {
                this.Author.TextDecorations = TextDecorations.Underline;
            }
            else
            {
                this.Author.TextDecorations = TextDecorations.None;
            }

            // it has to be done here, because not every balance power requires updating
            this.UpdateBackground();
        }

        /// <summary>
        /// Only recolours the views and swaps in the dark watermark. It does not change the like
        /// state, the heart colour or the background.
        /// </summary>
        public void UpdateAsLiked()
        {
            this.UpdateViewByProperties("QuoteLikedTextColor");
            this.WatermarkLogo.Source = "dark_logo";
        }

        /// <summary>
        /// Counterpart of UpdateAsLiked: applies the normal text colour key and the light
        /// watermark.
        /// </summary>
        public void UpdateAsNotLiked()
        {
            this.UpdateViewByProperties("QuoteTextColor");
            this.WatermarkLogo.Source = "light_logo";
        }

        /// <summary>
        /// Binds each label's and icon's colour to the given resource key as a dynamic resource, so
        /// the colours follow later changes to that resource.
        /// </summary>
        protected void UpdateViewByProperties(string textColor)
        {
            this.Text.SetDynamicResource(Label.TextColorProperty, textColor);
            this.Author.SetDynamicResource(Label.TextColorProperty, textColor);
            this.LblLikes.SetDynamicResource(Label.TextColorProperty, textColor);

            this.BtnMoreOptions.Source.SetDynamicResource(FontImageSource.ColorProperty, textColor);
            this.BtnExpand.Source.SetDynamicResource(FontImageSource.ColorProperty, textColor);

            this.AuthorOccupation.SetDynamicResource(Label.TextColorProperty, textColor);

            // This is HACK, because actually this was working for some reson and new style binding with source reference in xaml file is not working
            (this.BtnLike.Source as FontImageSource).SetDynamicResource(FontImageSource.ColorProperty, textColor);

            (this.BtnShare.Source as FontImageSource).SetDynamicResource(FontImageSource.ColorProperty, textColor);

            (this.QuoteRadio.Source as FontImageSource).SetDynamicResource(FontImageSource.ColorProperty, textColor);

            this.WatermarkLabel.SetDynamicResource(Label.TextColorProperty, textColor);
        }

        /// <summary>
        /// Users who cannot open authors from quotes are sent to the go-premium flow and nothing is
        /// loaded. Otherwise it shows a loading popup while the author playlist is fetched, then
        /// opens the playlist popup and sends an analytics event.
        /// </summary>
        public async void OnAuthorClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, InteractiveElement.QuoteAuthor);
            AnimationUtils.ButtonClickAnimation(this.AuthorHolder);

            if (!UserModel.Instance.CanOpenAuthorFromQuote)
            {
                GoPremiumReason.AuthorLocked.ClickedLockedContent();
                return;
            }

            await PopupManager.PushModalAsync(new LoadingPopupPage("Searching for wisdoms..."));

            PlaylistWrapper authorPlaylist = await PlaylistsModel.Instance.GetAuthorPlaylist(quote.author);

            // Popping before pushing the playlist popup means the pop removes the loading page,
            // which is on top.
            await PopupManager.PopModalAsync();

            await PopupManager.PushModalAsync(PlaylistUtil.CreatePlaylistPopup(authorPlaylist));

            AnalyticsTracker.SendEvent("ClickOnAuthor", "author", quote.author);
        }

        /// <summary>
        /// Does nothing without a quote. A liked quote gets the liked image and keeps its current
        /// frame colour. Otherwise the image is cleared and one of four theme colours is picked.
        /// </summary>
        public void UpdateBackground()
        {
            if (quote == null) { return; }

            if (PlaylistsModel.Instance.IsLiked(quote))
            {
                this.Image.Source = "liked_2.jpg";
                return;
            }

            this.Image.Source = null;

            int index = this.FindIndexInCollection();

            // The fallback choice comes from the id: for example, id 10 gives 2, which is
            // ReflectSecondaryColor.
            int backgroundIndex = (int)(quote.id % 4);

            // A non-negative index from FindIndexInCollection overrides the id. For example, index
            // 7 gives 3, which is ReflectQuadroColor.
            if (index >= 0)
            {
                backgroundIndex = index % 4;
            }

            switch (backgroundIndex)
            {
                case 0:
                    this.QuoteFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
                    break;
                case 1:
                    this.QuoteFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryVariant");
                    break;
                case 2:
                    this.QuoteFrame.SetDynamicResource(BackgroundColorProperty, "ReflectSecondaryColor");
                    break;
                case 3:
                    this.QuoteFrame.SetDynamicResource(BackgroundColorProperty, "ReflectQuadroColor");
                    break;
                // Reached only by a negative remainder, which C# gives for a negative id.
                default:
                    this.QuoteFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
                    break;
            }
        }

        /// <summary>
        /// Opens the quote radio playlist popup for this quote's id.
        /// </summary>
        async void OnQuoteRadioClicked(object sender, EventArgs e)
        {
            await PlaylistUtil.OpenQuoteRadioPlaylistPopup(quote.id);
        }

        #endregion
    }
}
#pragma warning restore CA1416 // Validate platform compatibility
