/*
 * Builds the home screen. When the user is logged in, it fills the daily mix, one view per
 * category and any live events from shared singleton models. It then opens a playlist or quote
 * that a deep link left pending in LoginModel. Each time the page appears, it counts home-screen
 * visits in user prefs and may show a gift-claim popup. Layout is computed at a fixed 414-unit
 * width and scaled to the real width, and each layout pass also starts the playlist tutorial.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Playlists;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.LiveEvents;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.TutorialStep;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using QuoteTest.Components.Popups.Payments;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Quotes;

namespace QuoteTest.Components.Navigation
{
    public partial class HomePage : ContentPage, RNavigationPage
    {
        private OpenPlaylistTutotrial openPlaylistTutorial;

        public HomePage()
        {
            InitializeComponent();
            // The returned task is not awaited, so the constructor continues while the deep-link
            // lookups may still be running.
            InitializeAsync();

            this.openPlaylistTutorial = new OpenPlaylistTutotrial(this);

            //fixing resolution on ios. because they use points instead of pixels.
            if (Device.RuntimePlatform == Device.iOS)
            {
                // LayoutChildren later sets MainContent.Scale again from the laid-out width on
                // every platform.
                var scale = ViewUtility.CalculateScaleForWidth(ViewUtility.GetScreenWidth());
                this.MainContent.Scale = scale;
            }
        }

        public async Task InitializeAsync()
        {
            if (LoginModel.Instance.IsLoggedIn)
            {
                this.InitData();
                // The playlist link is handled first, so if both ids are set, the quote popup is
                // pushed only after the playlist popup call completes.
                await this.CheckPlaylistDeepLink();
                await this.CheckQuoteDeepLink();
            }
        }

        private void InitData()
        {
            this.DailyMix.Playlist = PlaylistsModel.Instance.DailyMix;
            // Clearing first means a repeated call rebuilds the category list instead of appending
            // to it.
            this.Categories.Children.Clear();

            foreach (var category in PlaylistsModel.Instance.Categories)
            {
                this.Categories.Children.Add(this.CreateViewBasedOnCategory(category));
            }

            this.InitLiveEventsHolder();
        }

        private void InitLiveEventsHolder()
        {
            if (LiveEventModel.Instance.HasLiveEvents == false)
            {
                this.LiveEventHolder.IsVisible = false;
                return;
            }

            this.LiveEventHolder.IsVisible = true;
            // One renderer is added per wrapper, in the model's order.
            for (int i = 0; i < LiveEventModel.Instance.LiveEventWrappers.Count; i++)
            {
                LiveEventWrapper liveEvent = LiveEventModel.Instance.LiveEventWrappers[i];
                this.LiveEventHolder.Children.Add(new LiveEventRenderer
                {
                    LiveEventWrapper = liveEvent
                });
            }
        }

        private async Task CheckPlaylistDeepLink()
        {
            if (LoginModel.Instance.PlaylistId.HasValue)
            {
                long playlistId = LoginModel.Instance.PlaylistId.Value;
                // The id is cleared before the lookup, so the link is consumed once even if the
                // playlist comes back null.
                LoginModel.Instance.PlaylistId = null;
                PlaylistWrapper playlist = await PlaylistsModel.Instance.GetFullPlaylistWrapper(playlistId);
                if (playlist != null)
                {
                    await Scripts.Models.Playlists.PlaylistUtil.OpenPopup(playlist, true);
                }
            }
        }

        private async Task CheckQuoteDeepLink()
        {
            if (LoginModel.Instance.QuoteId.HasValue)
            {
                long quoteId = LoginModel.Instance.QuoteId.Value;
                // Cleared before the await for the same reason as the playlist id.
                LoginModel.Instance.QuoteId = null;
                Quote quote = await QuotesModel.Instance.GetFullQuote(quoteId);
                if (quote != null)
                {
                    await PopupManager.PushModalAsync(new QuotePreviewPopup(quote));
                }
            }
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.TriggerClaimingGiftIfNeeded();
        }

        private const string HomeScreenEnteredKey = "HomeScreenEnteredKey";
        
        private void TriggerClaimingGiftIfNeeded()
        {
            if (!UserModel.Instance.FeatureStatus.giftEnabled) return;
            if (UserModel.Instance.FeatureStatus.giftClaimed) return;
            

            // The per-user counter is incremented before the comparison. With GiftHomeScreenEnters
            // set to 3, the popup first shows on the third appearance and on every later one until
            // the gift is claimed or disabled. It is skipped while a purchase is still
            // unprocessed.
            var times = UserPlayerPrefs.GetInt(HomeScreenEnteredKey);
            times += 1;
            UserPlayerPrefs.Add(HomeScreenEnteredKey, times);
            if (times >= SettingsModel.Instance.DynamicSettings.GiftHomeScreenEnters)
            {
                if (!PaymentModel.Instance.BoughtInThisSessionButNotProcessed)
                {
                    PopupManager.PushModalAsync(new ClaimGiftPopup());
                }
            }
        }

        public void OnDoubleTap()
        {
            // The page scrolls to the top only when no popup covers it, but the tap is tracked
            // either way.
            if (PopupManager.HasOpenedPopups == false)
            {
                this.scrollView.ScrollToAsync(0, 0, true);
            }
            
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.DoubleTap,
                UserInteractionAnalyticTracking.InteractiveElement.HomePageNavigation);
        }

        public void OnSelected()
        {
            UserInteractionAnalyticTracking.ScreenOpened(UserInteractionAnalyticTracking.ScreenType.Home);
        }

        private View CreateViewBasedOnCategory(CategoryDefinitionWrapper category)
        {
            if (category.Type == CategoryType.Books)
            {
                // Book categories get the book-of-the-week layout, and all other types use the
                // generic category component.
                return new BookOfTheWeekComponent { BookCategory = category };
            }
            
            return new CategoryComponent { Category = category };
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // For example, a width of 828 gives a scale of 2. The base layout then gets width 414
            // and half the height, and scaling MainContent by 2 fills the real size. A
            // non-positive width falls back to scale 1.
            double iosScreenWidth = 414;
            double scale = width / iosScreenWidth;
            if (scale <= 0) scale = 1;
            base.LayoutChildren(x, y, iosScreenWidth, height / scale );
            this.MainContent.Scale = scale;
            // Start runs on every layout pass, not only the first.
            this.openPlaylistTutorial.Start();
        }

        public void DisposeTutorials()
        {
            // The field is set only after InitializeComponent and InitializeAsync return, so this
            // check covers a finalizer running on an object whose constructor stopped earlier.
            if (this.openPlaylistTutorial != null)
            {
                this.openPlaylistTutorial.Dispose();
            }
        }

        ~HomePage()
        {
            this.DisposeTutorials();
        }
    }
}
