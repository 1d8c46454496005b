/*
 * Switches the search tab between a preview container and a search results container based on the
 * search bar's text. Each text change goes through SearchText, which either hides the results or
 * shows the results container and awaits its search. Feature-stats updates from the user model are
 * forwarded to the results container. Layout runs at a fixed 414-unit width and is then scaled to
 * fit the real width.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using QuoteTest.Scripts.Models;
using QuoteTest.Components.Popups;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Components.Navigation {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage, RNavigationPage {

        /// <summary>
        /// Makes OnAppearing set up the initial content and the fetching group only on the first
        /// appearance.
        /// </summary>
        bool initialized = false;


        public void OnDoubleTap() {
            // While any popup is open, a double tap does nothing, so focus is not moved to the
            // search bar.
            if (PopupManager.HasOpenedPopups) {
                return;
            }
            
            this.SearchBarEntry.Focus();
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.DoubleTap, UserInteractionAnalyticTracking.InteractiveElement.SearchPageNavigation);
        }

        public void OnSelected() {
            UserInteractionAnalyticTracking.ScreenOpened(UserInteractionAnalyticTracking.ScreenType.Search);
        }

        public SearchPage() {
            InitializeComponent();
            UserModel.Instance.FeatureStatsUpdated += FeatureStatusUpdated;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            if (!this.initialized) {
                this.initialized = true;
                ShowInitialSearchPageContent();
                this.SearchResultsContainer.FetchingGroup = this.GrpFeching;
            }
        }

        ~SearchPage() {
            UserModel.Instance.FeatureStatsUpdated -= FeatureStatusUpdated;
        }

        public void ShowInitialSearchPageContent() {
            ShowInitialSearchPage();
        }

        async void OnSearchTextChanged(object obj, EventArgs args) {
            await SearchText(this.SearchBarEntry.Text);
        }

        private void FeatureStatusUpdated() {
            SearchResultsContainer.OnFeatureStatusUpdated();
        }

        private async Task SearchText(string text) {

            // Blank text, or text equal to the placeholder, counts as no query and brings back the
            // preview.
            if (string.IsNullOrEmpty(text) || 
                string.IsNullOrWhiteSpace(text) || 
                text.Equals(this.SearchBarEntry.Placeholder)) {

                HideSearchContent();
            } else {
                await PerformSearch(text);
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height) {            
            // Children are laid out at 414 wide and height divided by scale, then MainContent is
            // scaled back up. For example, a width of 828 gives scale 2: layout is 414 by
            // height/2, and scaling by 2 fills the page.
            var prefferedWidth = 414;
            var scale = width / prefferedWidth;
            // A zero or negative width falls back to scale 1, so the height is never divided by
            // zero.
            if (scale <= 0) {
                scale = 1;
            }
            base.LayoutChildren(x, y, prefferedWidth, height / scale);
            this.MainContent.Scale = scale;
        }

        #region Search Page functions

        private void ShowInitialSearchPage() {
            PreviewContainer.OnInitalized();
            this.SearchResultsContainer.IsVisible = false;
        }

        /// <summary>
        /// Performs the search.
        /// </summary>
        /// <returns>The search.</returns>
        /// <param name="text">Search text.</param>
        private async Task PerformSearch(string text) {
            // Both visibility switches happen before the await, so the results container is
            // already showing while its search runs.
            this.PreviewContainer.IsVisible = false;
            this.SearchResultsContainer.IsVisible = true;
            await this.SearchResultsContainer.PerformSearch(text);
        }

        private void HideSearchContent() {
            this.PreviewContainer.IsVisible = true;
            this.SearchResultsContainer.IsVisible = false;
            this.SearchResultsContainer.HideSearchContent();
        }
        #endregion
    }
}
