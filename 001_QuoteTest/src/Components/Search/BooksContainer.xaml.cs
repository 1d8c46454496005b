/*
 * Shows the search page's book list when the books feature is unlocked; otherwise it hides the
 * list and shows a locked-screen component with the unlock details. The constructor fills it from
 * the shared search page content, and UpdateBooks can be called again later to refresh it. The
 * list fades in only the first time it is filled, and swipes on it are reported to analytics.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Models.WisdomsCorner;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BooksContainer
    {
        public bool Initialized { get; private set; }
        /// <summary>
        /// Book size follows the holder's width, clamped at zero before layout: a 400-wide holder
        /// gives 108 wide and 216 high.
        /// </summary>
        public double BookWidthRequest => Math.Max(0, this.MainHolder.Width * 0.270);
        public double BookHeightRequest => Math.Max(0, BookWidthRequest * 2);

        public BooksContainer()
        {
            InitializeComponent();
            UpdateBooks(WisdomCornerModel.Instance.SearchPageContentWrapper.Books);
        }

        private async void PopulateList(List<PlaylistWrapper> books)
        {
            this.bookList.ItemsSource = books;
            // Initialized makes the fade run only on the first fill; later calls just swap the
            // ItemsSource.
            if (!Initialized)
            {
                Initialized = true;
                this.MainHolder.Opacity = 0;
                // Awaiting here lets the zero opacity take effect before FadeTo starts.
                await Task.Delay(1);
                this.MainHolder.FadeTo(1, 400);
            }
        }

        public async void UpdateBooks(List<PlaylistWrapper> books)
        {
            if (ProgressionUtil.IsFeatureUnlocked(FeatureId.WisdomCornerBooks))
            {
                this.MainHolder.IsVisible = true;
                this.ScreenLockedComponent.IsVisible = false;
                PopulateList(books);
            }
            else
            {
                this.MainHolder.IsVisible = false;
                this.ScreenLockedComponent.IsVisible = true;
                this.ScreenLockedComponent.UpdateView(AppMechanics.Instance.userLevelSettings.FindUnlockInfo(FeatureId.WisdomCornerBooks));
            }
        }

        void OnListSwiped(object sender, SwipedEventArgs e)
        {
            // Any direction other than Up, including left or right, is tracked as a downward
            // scroll.
            if (e.Direction == SwipeDirection.Up)
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollSearchBooksUp);
            }
            else
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollSearchBooksDown);
            }
        }
    }
}
