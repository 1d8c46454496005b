/*
 * Shows one quote in a Xamarin.Forms popup menu with actions on it: like or unlike, share, edit,
 * delete, report, open radio, post to feed, add to or remove from a playlist, and attach to or
 * detach from a principle. The constructor stores the playlist and principle context before it
 * assigns Quote, because the Quote setter runs UpdateView, and UpdateView reads that context to
 * choose which buttons show. Most handlers record an analytics interaction, act through a model
 * singleton or another popup, close this menu through PopupManager, and report the outcome through
 * callback as a PerformedAction.
 */
using System;
using QuoteTest.Components.Popups.Feed;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Popups.Quotes.Share;
using QuoteTest.Components.Quotes;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using static QuoteTest.Scripts.Payments.GoPremiumReasonsExtensions;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuoteMenu
    {
        /// <summary>
        /// Outcome passed to callback so the opener can react; None is sent when the menu is
        /// dismissed by cancel or swipe.
        /// </summary>
        public enum PerformedAction
        {
            Deleted,
            Edited,
            LikedOrDisliked,
            Shared,
            Reported,
            AddedToPlaylist,
            RemovedFromPlaylist,
            RadioClicked,
            DeattachedQuote,
            None
        }

        private PlaylistWrapper playlist;
        private PrincipleWrapper attachedToPrinciple;
        private Quote quote;
        /// <summary>
        /// May be null, since every invocation uses the null-conditional call.
        /// </summary>
        public Action<PerformedAction> callback;

        /// <summary>
        /// Only builds the XAML; button visibility is not set until Quote is assigned.
        /// </summary>
        public QuoteMenu()
        {
            InitializeComponent();
        }

        public QuoteMenu(Quote quote, PlaylistWrapper playlistWrapper,
            Action<PerformedAction> callback, PrincipleWrapper attachedTo = null) : this()
        {
            playlist = playlistWrapper;
            attachedToPrinciple = attachedTo;
            // Must come after playlist and attachedToPrinciple are set, because the setter runs
            // UpdateView, which reads both fields.
            Quote = quote;
            this.callback = callback;
        }

        public Quote Quote
        {
            get { return quote; }
            set
            {
                quote = value;
                UpdateView();
            }
        }

        private void UpdateView()
        {
            // Delete and Edit are offered only for quotes the user owns.
            BtnDeleteQuote.IsVisible = quote.IsOwned;
            BtnEdit.IsVisible = quote.IsOwned;

            // Remove-from-playlist appears only when the menu was opened from a playlist that is
            // the user's own; a null playlist or someone else's playlist hides it.
            if (playlist == null)
            {
                BtnRemovePlaylist.IsVisible = false;
            }
            else if (playlist.IsUsersPlaylist)
            {
                BtnRemovePlaylist.IsVisible = true;
            }
            else
            {
                BtnRemovePlaylist.IsVisible = false;
            }

            GoToRadioHolder.IsVisible = Quote.radioEnabled;
            // Exactly one of attach and remove-attached is visible, depending on whether the menu
            // was opened with a principle.
            AttachPrincipleComponent.IsVisible = attachedToPrinciple == null;
            RemoveAttachedTo.IsVisible = attachedToPrinciple != null;
            var isLiked = PlaylistsModel.Instance.IsLiked(Quote);
            // A liked quote gets a red icon and the text "Liked"; otherwise the current icon
            // colour is kept.
            BtnLike.IconColor = isLiked ? Color.Red : BtnLike.IconColor;
            BtnLike.Text = isLiked ? "Liked" : "Like";

            BtnReport.IsVisible = QuotesModel.Instance.EnabledQuoteReporting;
            QuoteLabel.Text = quote.text;
            AuthorLabel.Text = quote.GetAuthorTextStyled();
            MoreOptionsHolder.UpdateSeparator();
        }

        /// <summary>
        /// Lays children out at the fixed design width MadeForWidth and then scales MainContent by
        /// the factor computed for the real width. For example, a factor of 0.5 draws the
        /// design-width layout at half size.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainContent.Scale = scale;
        }

        /// <summary>
        /// Runs when the add-to-playlist popup closes. Only after a real add is this menu removed
        /// without animation and AddedToPlaylist reported; on a cancel the menu stays open.
        /// </summary>
        private async void OnAddToPlaylistPopuClosed(bool added)
        {
            if (added)
            {
                await PopupManager.RemovePageAsync(this, false);
                callback?.Invoke(PerformedAction.AddedToPlaylist);
            }
        }

        /// <summary>
        /// Cancel and swipe both close the menu with animation before reporting None.
        /// </summary>
        public async void OnBtnCancelClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.CancelButtonQuoteMenu);

            await PopupManager.PopModalAsync(true);
            callback?.Invoke(PerformedAction.None);
        }

        public async void OnSwiped(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Swipe,
                    UserInteractionAnalyticTracking.InteractiveElement.SwipeQuoteMenu);

            await PopupManager.PopModalAsync(true);
            callback?.Invoke(PerformedAction.None);
        }

        private async void OnBtnLikeClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.LikeQuoteMenu);

            // Toggles the like. An unliked quote is liked only if CanLikeQuote allows it;
            // otherwise a user without all features is sent to the premium flow, and a user who
            // has them sees a limit toast.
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
                        GoPremiumHelper.ClickedLockedContent(GoPremiumReason.LikeQuote);
                        // Both refusal paths return early, so no analytics event or callback fires
                        // and the menu stays open.
                        return;
                    }
                    
                    await PopupManager.PushModalAsync(new Toast("You reached maximum number of liked wisdoms!", 
                        "\uF341"), true);
                    return;
                }
            }
            else
            {
                QuotesModel.Instance.UnlikeQuote(Quote);
            }

            // Sent under the same event name for both like and unlike.
            AnalyticsTracker.SendEvent("LikeQuote", "quoteId", quote?.id.ToString());
            // Here the callback fires before the menu closes, unlike delete, which closes first.
            callback?.Invoke(PerformedAction.LikedOrDisliked);
            await PopupManager.PopModalAsync(true);
        }

        private async void OnBtnAddToPlaylistClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.AddToPlaylistQuoteMenu);

            // Feature gate; when it returns false nothing happens and the menu stays open.
            var result = await ProgressionUtil.CanUseFeature(FeatureId.CreateQuotePlaylist, 
                GoPremiumReason.CreateQuotePlaylist);

            if (result)
            {
                QuoteViewUtilities.AddToPlaylistClicked(quote, playlist, OnAddToPlaylistPopuClosed);
            }
        }

        private async void OnBtnShareClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.ShareQuoteMenu);

            // The share popup opens on top of this menu. Shared is reported once the push
            // completes, whether or not the user goes on to share.
            await PopupManager.PushModalAsync(new ShareQuotePopup
            {
                Quote = quote
            }, true);

            callback?.Invoke(PerformedAction.Shared);
        }

        private async void OnBtnRadioClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.RadioQuoteMenu);

            // Closes the menu first, then opens the radio popup for this quote's id, then reports.
            await PopupManager.PopModalAsync(true);
            await PlaylistUtil.OpenQuoteRadioPlaylistPopup(quote.id);
            callback?.Invoke(PerformedAction.RadioClicked);
        }

        private async void OnBtnRemoveFromPlaylistClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.RemoveQuoteMenu);
            
            // The deletion is awaited before the callback, so the removal has finished when the
            // caller reacts.
            await PlaylistsModel.Instance.DeleteQuoteFromPlaylist(quote, playlist);
            callback?.Invoke(PerformedAction.RemovedFromPlaylist);
            await PopupManager.PopModalAsync(true);
        }

        private async void OnBtnReportClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.ReportQuote);
            
            // Not awaited; the menu closes and a success toast shows right away.
            QuotesModel.Instance.ReportQuote(Quote);
            await PopupManager.PopModalAsync(true);
            await PopupManager.PushModalAsync(Toast.Success("Quote reported. Thanks!"), true);
            callback?.Invoke(PerformedAction.Reported);
        }

        private async void OnBtnEditClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.EditQuoteMenu);

            // The edit popup opens over this menu. Its handler pops a modal only when an edit was
            // made, but reports Edited in both cases.
            await PopupManager.PushModalAsync(new EditQuotePopup(
                quote, false,
                edited =>
                {
                    if (edited)
                    {
                        PopupManager.PopModalAsync(true);
                    }
                    callback?.Invoke(PerformedAction.Edited);
                }), true);
        }

        private async void OnBtnDeleteQuoteClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking
                .TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Tap,
                    UserInteractionAnalyticTracking.InteractiveElement.DeleteQuoteMenu);

            // Passes the current playlist, which may be null when the menu was not opened from a
            // playlist.
            await LibraryModel.Instance.DeleteQuote(quote, playlist);
            await PopupManager.PopModalAsync(true);
            callback?.Invoke(PerformedAction.Deleted);
        }

        private async void OnAddAsPrincipleClicked(object sender, EventArgs e)
        {
            // Starts adding the quote as a principle from the user's full principle list; this
            // menu stays open and no callback fires.
            await AddPrinciplePopup.AddPrincipleWithChoosingList(true,
                PrinciplesModel.Instance.AllMyPrincipleList, quote);
        }

        private async void OnPostToFeedClicked(object sender, EventArgs e)
        {
            // Removes this menu with animation before showing the post popup; no callback is
            // raised.
            await PopupManager.RemovePageAsync(this, true);
            await CreateQuotePostPopup.Show(Quote);
        }

        private async void OnAttachedToPrincipleClicked(object sender, EventArgs e)
        {
            // AttachToPrinciple is the selection handler; this menu is removed only after the
            // selection popup's Show call completes.
            await SelectPrinciplePopup.Show(AttachToPrinciple);
            await PopupManager.RemovePageAsync(this, false);
        }

        private void AttachToPrinciple(PrincipleWrapper principleWrapper)
        {
            // A null selection is ignored, so nothing is attached.
            if (principleWrapper != null)
            {
                PrinciplesModel.Instance.AttachToPrinciple(principleWrapper, quote);
            }
        }

        private async void RemoveAttachedTo_OnOnTapped(object sender, EventArgs e)
        {
            // Makes no model call; only the DeattachedQuote callback carries the request.
            await PopupManager.RemovePageAsync(this, true);
            callback?.Invoke(PerformedAction.DeattachedQuote);
        }
    }
}
