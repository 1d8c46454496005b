/*
 * A popup page that shows one playlist's quotes in a scrolling list, with a title, an empty-list
 * placeholder, a position label, a footer and subscribe and customise buttons. Assigning Playlist
 * runs UpdateView, which refreshes every part of the page from that playlist, so Playlist should
 * be set right after construction. The same refresh runs on UserModel.FeatureStatsUpdated, which
 * is subscribed in the constructor and removed in OnDisappearing. LayoutChildren lays the content
 * out at a fixed design width and scales it to the real width. OnClose reports a finished action
 * to VariableRewardModel based on the playlist type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.Quotes;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaylistView : PopupPage, IRPopup
    {

        /// <summary>
        /// Font glyphs that UpdateAddToActiveButton swaps into the add-to-active button's
        /// FontImageSource.
        /// </summary>
        private const string SubscribeIcon = "\uf09a";
        private const string UnsubscribeIcon = "\uf09b";


        private PlaylistWrapper playlist;

        public PlaylistView()
        {
            InitializeComponent();
            // Each stats update rebuilds the view while the page is shown; the handler is removed
            // again in OnDisappearing.
            UserModel.Instance.FeatureStatsUpdated += UpdateView;
            // The bottom margin keeps the content clear of the tab bar.
            MainContent.Margin = new Thickness(0, 0, 0, PopupManager.TabHeight);
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the dimmed background is tapped.
            return false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            UserModel.Instance.FeatureStatsUpdated -= UpdateView;
        }

        private void OnListSwiped(object sender, SwipedEventArgs e)
        {
            // Every direction other than Up, including left and right, is tracked as a scroll
            // down.
            if (e.Direction == SwipeDirection.Up)
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollQuoteUp);
            }
            else
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollQuoteDown);
            }
        }

        private async void OnBtnMoreOptionsClicked(object sender, EventArgs e)
        {
            // The menu reports back which action it performed. Only a deletion closes this popup,
            // because the playlist it shows no longer exists.
            await PopupManager.PushModalAsync(new PlaylistMenu(Playlist, async (action) =>
            {
                if (action == PlaylistMenu.PerformedAction.Deleted)
                {
                    await PopupManager.RemovePageAsync(this);
                }
            }));
        }

        private void OnQuoteBtnMoreClicked(object sender, EventArgs e)
        {
            // The sender is cast with as, so a sender that is not a QuoteComponent is passed on as
            // null.
            QuoteViewUtilities.MenuClicked(sender as QuoteComponent, playlist);
        }

        #region Properties

        public PlaylistWrapper Playlist
        {
            get => playlist;
            set
            {
                playlist = value;
                // Every assignment rebuilds the whole view, even when the same playlist is
                // assigned again.
                UpdateView();
            }
        }
        #endregion

        private void UpdateView()
        {
            // In limited mode, a playlist with 5 quotes shows a new one-item collection holding
            // only Quotes[0]. A null or empty list, or full mode, binds Quotes directly.
            QuotesList.ItemsSource = playlist.ShowAllQuotes || (playlist.Quotes == null || playlist.Quotes.Count <= 0)
                    ? playlist.Quotes
                    : new ObservableCollection<Quote> { playlist.Quotes[0] };

            TitleComponent.TitleText = playlist.Name;
            UpdatePlaceholderString();
            PopulateFooter();
            // The position label is reset to the first item, for example "1/5", after the items
            // source changes.
            UpdateCurrentQuoteIndex(0);
            UpdateAddToActiveButton();
            UpdateBtnCustomise();
        }

        private void UpdateBtnCustomise()
        {
            // The button shows only when daily-mix personalisation is enabled and this playlist's
            // Id matches the daily mix.
            BtnCustomise.IsVisible = PlaylistsModel.Instance.EnabledDailyMixPersonalisation && playlist != null && playlist.Id == PlaylistsModel.Instance.DailyMix.Id;
        }

        private void UpdateAddToActiveButton()
        {
            // The text and glyph follow the current subscription state. This runs again after each
            // subscribe attempt.
            if (Playlist.IsSubscribed)
            {
                BtnAddToActive.Text = "Remove";
                (BtnAddToActive.ImageSource as FontImageSource).Glyph = UnsubscribeIcon;
            }
            else
            {
                (BtnAddToActive.ImageSource as FontImageSource).Glyph = SubscribeIcon;
                BtnAddToActive.Text = "Add to active";
            }

            // Non-subscribable playlists hide the button whatever its text says.
            BtnAddToActive.IsVisible = Playlist.IsSubscribable;
        }

        private void UpdatePlaceholderString()
        {
            LabelEmptyPlaceholder.Text = playlist.EmptyListPlaceholderText;
            // The label lets touches pass through to the list beneath it.
            LabelEmptyPlaceholder.InputTransparent = true;
            LabelEmptyPlaceholder.IsVisible = playlist.Quotes == null || playlist.Quotes.Count == 0;
        }

        private void PopulateFooter()
        {
            // Limited mode shows the premium footer and turns snapping off. Full mode snaps to one
            // quote at a time and shows spacer space instead.
            if (!playlist.ShowAllQuotes)
            {
                goPremiumFooter.IsVisible = true;
                CollectionViewItemsLayout.SnapPointsType = SnapPointsType.None;
                FooterEmptySpace.IsVisible = false;
            }
            else
            {
                goPremiumFooter.IsVisible = false;
                FooterEmptySpace.IsVisible = true;
                CollectionViewItemsLayout.SnapPointsType = SnapPointsType.MandatorySingle;
            }

            BtnSimilar.IsVisible = !playlist.SimilarPlaylists.IsNullOrEmpty();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The scale is the real width divided by the design width. A zero or negative result,
            // for example at width 0, falls back to 1.
            double scale = width / ViewUtility.MadeForWidth;
            if (scale <= 0)
                scale = 1;
            // With 600 units of usable height and a scale of 1.2, the adjusted height is 720 and
            // the offset is 120. The bottom margin becomes 120/1.2 = 100, which balances
            // ListHolder.ScaleY below.
            double adjustedHeight = (height - ViewUtility.GetStatusBarHeight() - PopupManager.TabHeight) * scale;
            double heightOffset = (adjustedHeight - (height - ViewUtility.GetStatusBarHeight() - PopupManager.TabHeight));
            ListHolder.Margin = new Thickness(0, 0, 0, heightOffset / scale);

            // On iOS, x is shifted by half the surplus width to centre the fixed-width layout, and
            // the safe-area insets are removed from the top and the height.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var insets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                var xOffset = width - ViewUtility.MadeForWidth;
                x += xOffset * 0.5;
                y += insets.Top;
                height -= insets.Bottom + insets.Top;
            }

            // Children are laid out at the design width, and ScaleX then stretches MainContent to
            // the actual width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainContent.ScaleX = scale;
            ListHolder.ScaleY = scale;
        }

        private void UpdateCurrentQuoteIndex(int index)
        {
            // Any exception while updating the label is reported to analytics and swallowed, so
            // scroll events never raise errors.
            try
            {
                if (playlist == null || playlist.Quotes.Count == 0)
                {
                    CurrentQuoteIndexLabel.IsVisible = false;
                    return;
                }

                CurrentQuoteIndexLabel.IsVisible = true;
                // The index is zero-based, so index 2 of 7 quotes shows "3/7".
                CurrentQuoteIndexLabel.Text = $"{index + 1}/{playlist.Quotes.Count}";
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

        /// <summary>
        /// The IRPopup hooks do nothing here, and each close query below answers true.
        /// </summary>
        public void OnSleep() { }

        public void OnResume() { }

        public bool CloseOnNavigationClick() => true;

        public bool CloseOnRelogin() => true;

        public void OnCloseOnRelogin() { }


        private void QuotesList_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // The item nearest the centre drives the position label as the user scrolls.
            UpdateCurrentQuoteIndex(e.CenterItemIndex);
        }

        async void OnBtnSimilarClicked(System.Object sender, System.EventArgs e)
        {
            await SimilarPlaylistsPopup.Show(playlist.SimilarPlaylists);
        }

        async void OnAddToActiveClicked(System.Object sender, System.EventArgs e)
        {
            // The button stays disabled during the subscribe call so repeated taps cannot start a
            // second call. Afterwards it is re-enabled and refreshed to show the outcome.
            BtnAddToActive.IsEnabled = false;
            await PlaylistUtil.TrySubscribePlaylist(Playlist);
            BtnAddToActive.IsEnabled = true;
            UpdateAddToActiveButton();
        }

        public void OnClose()
        {
            if (playlist == null)
            {
                return;
            }

            // The daily mix always counts as finishing the daily inspiration. Other playlists
            // count as browsing only when they had quotes.
            if (playlist.Type == PlaylistType.DailyMix)
            {
                VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.FinishDailyInspiration);
            }
            else if (playlist.Quotes != null && playlist.Quotes.Count > 0)
            {
                VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.BrowsingQuoteContent);
            }
        }

        public bool CloseOnBackButtonPressed() => true;

        async void OnBtnCustomiseClicked(System.Object sender, System.EventArgs e)
        {
            BtnCustomise.IsEnabled = false;
            // The personalisation popup opens only if the feature check passes. The button is
            // re-enabled in either case.
            if (await ProgressionUtil.CanUseFeature(FeatureId.DailyInspirationCustomization, GoPremiumReason.DailyMixPersonalisation))
            {
                await PopupManager.PushModalAsync(new DailyMixPersonilization.DailyMixPersonilizationPopup());
            }
            BtnCustomise.IsEnabled = true;
        }

        void QuoteComponent_BindingContextChanged(System.Object sender, System.EventArgs e)
        {
            // Each quote component created through binding gets the list as its Parent.
            if (sender is QuoteComponent component)
            {
                component.Parent = QuotesList;
            }
        }
    }
}
