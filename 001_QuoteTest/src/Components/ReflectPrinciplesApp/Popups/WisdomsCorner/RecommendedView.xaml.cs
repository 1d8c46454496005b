/*
 * Builds the Wisdom's Corner page as a stack of category views once the recommendations are
 * available. A TaskLoaderNotifier runs LoadData, which waits briefly, fetches recommendations only
 * if WisdomCornerModel has not fetched them yet, and then rebuilds the page on the main thread.
 * PopuplateView empties Categories, then adds a personal collection view, the daily mix playlist,
 * and one view per model category in the model's order. Book categories get a
 * BookOfTheWeekComponent; every other type gets a CategoryComponent.
 */
using QuoteTest.Components.Playlists;
using QuoteTest.Components.Popups.Animations;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.WisdomsCorner;

using Sharpnado.Presentation.Forms;

using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.Popups.WisdomsCorner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecommendedView : ContentView
    {
        public TaskLoaderNotifier LoaderTask { get; private set; }
        public RecommendedView()
        {
            InitializeComponent();
            LoaderTask = new TaskLoaderNotifier(LoadData);
            Content.BindingContext = this;
            TaskLoaderView.TaskLoaderNotifier = LoaderTask;
            LoadingAnimation.StartLoadingAnimation();
        }
        private async Task LoadData()
        {
            // For loading animation..
            await Task.Delay(500);
            // The flag lets later loads reuse the recommendations already fetched instead of
            // requesting them again.
            if (WisdomCornerModel.Instance.IsRecommendationsFetched == false)
            {
                await WisdomCornerModel.Instance.GetRecommendations();
                // Views may only be changed on the main thread, and the code after the await may
                // not be running there.
                await Device.InvokeOnMainThreadAsync(()=> PopuplateView());
            }
            else
            {
                await Device.InvokeOnMainThreadAsync(() => PopuplateView());
            }
        }
        /// <summary>
        /// For example, a category whose Type is Books yields a BookOfTheWeekComponent; any other
        /// Type falls through to CategoryComponent.
        /// </summary>
        private View CreateViewBasedOnCategory(CategoryDefinitionWrapper category)
        {
            if (category.Type == CategoryType.Books)
            {
                return new BookOfTheWeekComponent() { BookCategory = category };
            }
            else
            {
                return new CategoryComponent { Category = category };
            }
        }
        private void PopuplateView()
        {
            // Animation end, data shows.
            LoadingAnimation.EndLoadingAnimation();
            // Make sure that we don't duplicate items.
            Categories.Children.Clear();
            var personalCollection = new Components.ReflectPrinciplesApp.Popups.WisdomsCorner.Renderer.PersonalCollectionCategory();
            Categories.Children.Add(personalCollection);
            // The playlist is read from PlaylistsModel at the moment the page is rebuilt.
            var dailyMix = new BigPlaylistControl { Playlist = PlaylistsModel.Instance.DailyMix };
            Categories.Children.Add(dailyMix);

            foreach (var category in WisdomCornerModel.Instance.Categories)
            {
                Categories.Children.Add(CreateViewBasedOnCategory(category));
            }
        }
    }
}
