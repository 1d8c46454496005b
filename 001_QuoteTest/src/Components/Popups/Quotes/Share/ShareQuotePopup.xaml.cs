/*
 * Popup that offers ways to share the assigned Quote: as an image, as text, as a URL, or as a post
 * to the feed. The URL button shows only when the dynamic settings enable it, and the feed button
 * only once the feed feature is unlocked. Each handler closes this popup before it shares or opens
 * the next popup, and the text and URL paths then record analytics and a ShareQuote reward action.
 */
using System;
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.Popups.Feed;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Share;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Quotes.Share
{
    public partial class ShareQuotePopup : PopupPage
    {
        public ShareQuotePopup()
        {
            InitializeComponent();
            btnShareUrl.IsVisible = SettingsModel.Instance.DynamicSettings.EnabledShareQuoteAsUrl;
            BtnShareToFeed.IsVisible = ProgressionUtil.IsFeatureUnlocked(FeatureId.Feed);
            // This runs after both visibility flags are set, so the options holder is updated with
            // the final set of visible buttons.
            OptionsHolder.UpdateSeparator();
        }

        /// <summary>
        /// Assign this before any share button is tapped, because every handler except close reads
        /// it.
        /// </summary>
        public Quote Quote { get; set; }

        private async void btnShareAsImage_Clicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.ShareQuoteImageClicked);
            // This popup is popped first, and then the image popup is pushed with the same quote.
            await PopupManager.PopModalAsync(false);
            await PopupManager.PushModalAsync(new ShareQuoteImagePopup {Quote = Quote}, true);
        }

        public async void btnShareAsText_Clicked(object sender, EventArgs e)
        {
            // The popup is removed before the share opens, and the tracking and reward below run
            // only after ShareText returns.
            await PopupManager.RemovePageAsync(this, false);
            ShareService.ShareText(Quote.GetQuoteTextForShare());
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.ShareQuoteTextClicked);
            UserActionTracker.ShareQuote(Quote, true, false, null);
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.ShareQuote);
        }

        protected override bool OnBackgroundClicked()
        {
            UserInteractionAnalyticTracking.PopupClosed();
            // Reports the close, then leaves it to the base class to decide whether a background
            // tap dismisses the popup.
            return base.OnBackgroundClicked();
        }

        protected async void btnShareUrl_Clicked(object sender, EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, false);
            // The link is the configured base URL with the hashed quote id appended directly, with
            // no separator added.
            ShareService.ShareText(SettingsModel.Instance.DynamicSettings.QuoteShareUrl +
                                   ShareService.ConvertIdToHash(Quote.id));
            AnalyticsTracker.SendEvent("ShareQuoteUrl", "quoteId", Quote.id.ToString());
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.ShareQuote);
        }

        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
        }

        private async void OnPostToFeedClicked(object sender, EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
            await CreateQuotePostPopup.Show(Quote);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var widthScale = ViewUtility.CalculateScaleForWidth(width);
            // Children are laid out at the fixed design width and the content is then scaled to
            // the real width. For example, if CalculateScaleForWidth returns 1.2, content laid out
            // at MadeForWidth is drawn 1.2 times larger.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainContent.Scale = widthScale;
        }
    }
}
