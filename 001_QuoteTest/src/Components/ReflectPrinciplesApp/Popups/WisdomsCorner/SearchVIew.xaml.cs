/*
 * Gates the search screen on whether the search feature is unlocked. When it is unlocked, a loader
 * fetches the search content if it has not been fetched yet, then shows the preview. When it is
 * locked, the lock panel shows the unlock info instead. Typing switches between the preview and
 * the results container. Feature-status changes on the user model re-run this gating through a
 * weakly held handler.
 */
using QuoteTest.Components.Progression;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Models.WisdomsCorner;
using QuoteTest.Scripts.Utilities;
using Sharpnado.Presentation.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.Popups.WisdomsCorner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchView : ContentView
    {
        public TaskLoaderNotifier LoaderTask { get; private set; }

        public SearchView()
        {
            InitializeComponent();
            // Subscribing here means every later unlock or lock re-runs the visibility logic, not
            // only this first call.
            SubscribeWeakly(this);
            UpdateFeatureVisibility();
            // This runs after UpdateFeatureVisibility, so LoaderTask is already assigned when
            // bindings first resolve against this view.
            Content.BindingContext = this;
        }

        /// <summary>
        /// The model instance holds only a weak link to the view, so the view can be collected;
        /// the model's handler removes itself once the view is gone.
        /// </summary>
        private static void SubscribeWeakly(SearchView view)
        {
            var weakView = new System.WeakReference<SearchView>(view);
            void Handler()
            {
                if (weakView.TryGetTarget(out var target))
                    target.FeatureStatusUpdated();
                else
                    UserModel.Instance.FeatureStatsUpdated -= Handler;
            }
            UserModel.Instance.FeatureStatsUpdated += Handler;
        }

        void Initialize()
        {
            LoadingAnimation.EndLoadingAnimation();
            ShowInitialSearchViewContent();
            SearchResultsContainer.FetchingGroup = GrpFeching;
        }

        private void UpdateFeatureVisibility()
        {
            // Each call while unlocked creates a fresh TaskLoaderNotifier, so a status update
            // restarts loading and Initialize runs again.
            if (ProgressionUtil.IsFeatureUnlocked(FeatureId.WisdomCornerSearch))
            {
                LoaderView.IsVisible = true;
                ScreenLocked.IsVisible = false;

                LoadingAnimation.StartLoadingAnimation();
                LoaderTask = new TaskLoaderNotifier(LoadData);
                LoaderView.TaskLoaderNotifier = LoaderTask;
            }
            else
            {
                LoaderView.IsVisible = false;
                ScreenLocked.IsVisible = true;

                ScreenLocked.UpdateView(AppMechanics.Instance.userLevelSettings.FindUnlockInfo(FeatureId.WisdomCornerSearch));
            }
        }

        public void ShowInitialSearchViewContent()
        {
            PreviewContainer.OnInitalized();
            SearchResultsContainer.IsVisible = false;
        }

        async void OnSearchTextChanged(object obj, System.EventArgs args)
        {
            await SearchText(SearchBar.SearchText);
        }


        /// <summary>
        /// This is called from the weak handler, so it only runs while this view is still alive.
        /// </summary>
        void FeatureStatusUpdated()
        {
            UpdateFeatureVisibility();
            SearchResultsContainer.OnFeatureStatusUpdated();
        }

        private async System.Threading.Tasks.Task SearchText(string text)
        {
            // IsNullOrWhiteSpace already covers empty input, and text equal to the placeholder is
            // treated as no query, so the preview is shown again.
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text) || text.Equals(SearchBar.PlaceholderText))
            {
                HideSearchContent();
            }
            else
            {
                await PerformSearch(text);
            }

        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the fixed design width, then MainContent is scaled up or
            // down to fill the real width. For example, a width of 750 with a MadeForWidth of 375
            // gives a scale of 2. Layout then runs at 375 wide and half the height, and the
            // content is drawn at twice that size.
            var madeForWidth = ViewUtility.MadeForWidth;
            var scale = width / madeForWidth;

            // A zero or negative width would give a scale that breaks the layout division, so it
            // falls back to 1.
            if (scale <= 0)
                scale = 1;

            base.LayoutChildren(x, y, madeForWidth, height / scale);

            MainContent.Scale = scale;
        }

        private async System.Threading.Tasks.Task PerformSearch(string text)
        {
            PreviewContainer.IsVisible = false;
            SearchResultsContainer.IsVisible = true;
            await SearchResultsContainer.PerformSearch(text);
        }

        private void HideSearchContent()
        {
            PreviewContainer.IsVisible = true;
            SearchResultsContainer.IsVisible = false;
            // The results container clears its own state as well as being hidden.
            SearchResultsContainer.HideSearchContent();
        }

        private async System.Threading.Tasks.Task LoadData()
        {
            await System.Threading.Tasks.Task.Delay(100);
            // Content is fetched only once per model instance; later loads go straight to
            // Initialize.
            if (WisdomCornerModel.Instance.IsSearchPageContentFetched)
            {
                // Initialize touches UI elements, so it is run on the main thread after the
                // background work.
                await Device.InvokeOnMainThreadAsync(Initialize);
            }
            else
            {
                await WisdomCornerModel.Instance.GetSearchContent();
                await Device.InvokeOnMainThreadAsync(Initialize);
            }
            
        }
    }
}
