/*
 * Shows one quote in a modal popup and handles the actions offered on it. Show pushes a new
 * instance through PopupManager, and the constructor gives the quote to the Quote view, where the
 * button handlers read it back. The IRPopup members keep the popup open on navigation clicks and
 * relogin but let the back button close it.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Quotes;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups.Quotes
{
    public partial class QuotePreviewPopup : PopupPage, IRPopup
    {
        public QuotePreviewPopup()
        {
            this.InitializeComponent();
            MoreOptionsHolder.UpdateSeparator();
        }

        public QuotePreviewPopup(Quote quoteData)
        {
            // The quote is assigned after InitializeComponent because the Quote view exists only
            // once the XAML has loaded.
            this.InitializeComponent();

            Quote.Quote = quoteData;
            MoreOptionsHolder.UpdateSeparator();
        }

        public bool CloseOnNavigationClick()
        {
            return false;
        }

        public bool CloseOnRelogin()
        {
            return false;
        }

        public void OnClose()
        {
            // When the popup closes, the visit is counted as finished browsing of quote content.
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.BrowsingQuoteContent);
        }

        public bool CloseOnBackButtonPressed()
        {
            return true;
        }

        public void OnCloseOnRelogin()
        {
        }

        public void OnResume()
        {
        }

        public void OnSleep()
        {
        }

        /// <summary>
        /// Shows the quote.
        /// </summary>
        /// <returns>The quote.</returns>
        /// <param name="quote">Quote.</param>
        public static Task Show(Quote quote)
        {
            return PopupManager.PushModalAsync(new QuotePreviewPopup(quote), true);
        }

        /// <summary>
        /// Event for when the user swipes the popup to the right. This pops the popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void OnSwiped(Object sender, EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
        }

        private void OnQuoteBtnMoreClicked(object sender, EventArgs e)
        {
            QuoteViewUtilities.MenuClicked(Quote, null);
        }

        private async void OnBtnAddToPlaylistClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.AddToPlaylistQuoteMenu);
            // Adds to a playlist only if the progression check allows the playlist feature;
            // otherwise nothing else happens here.
            if (await ProgressionUtil.CanUseFeature(FeatureId.CreateQuotePlaylist, GoPremiumReason.CreateQuotePlaylist))
            {
                QuoteViewUtilities.AddToPlaylistClicked(Quote.Quote, null, null);
            }
        }

        private async void OnAddAsPrincipleClicked(object sender, EventArgs e)
        {
            // Offers all of the user's principles to choose from, and the null callback means no
            // follow-up action once the choice is made.
            await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList, Quote.Quote, (Action<PrincipleWrapper>)null);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            // Children are laid out at MadeForWidth and at the height divided by the scale, and
            // then MainHolder is scaled back up. For example, with a scale of 2 and a height of
            // 800, layout uses 400, which scaling by 2 brings back to 800.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
			MainHolder.Scale = scale;
        }
    }
}
