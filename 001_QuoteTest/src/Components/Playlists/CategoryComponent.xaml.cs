/*
 * Shows one playlist category as a title above a list of playlists, and reports swipes on that
 * list to analytics. Assigning Category fills the title, picks the item template and list height
 * from the category type, and then binds the playlists.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryComponent : ContentView
    {
        public static string YouMayAlsoLikeIcon = "\xf6e7";
        public static string RecommendedForYouIcon = "\xf4ce";

        /// <summary>
        /// The Category setter uses the XAML-named Title and playlistList, which are only assigned
        /// once InitializeComponent has run.
        /// </summary>
        public CategoryComponent()
        {
            InitializeComponent();
        }
        
        private CategoryDefinitionWrapper category;
        public CategoryDefinitionWrapper Category
        {
            get => category;
            set
            {
                category = value;
                Title.Text = category.Name;

                // The lambda reads the category field each time it builds an item, and Author
                // categories get non-expanded, non-centered items.
                playlistList.ItemTemplate = new DataTemplate(() =>
                {
                    return new SimplePlaylistControl
                    {
                        ExpandedAndContentCentered = category.Type != CategoryType.Author,
                        WidthRequest = 100,
                        Padding = new Thickness(0,0,15,0)
                    };
                });
                
                // Author rows are 140 high and every other type is 200.
                playlistList.HeightRequest = category.Type == CategoryType.Author ? 140 : 200;
                // The source is bound last, so the items are built with the template and height
                // set above.
                playlistList.ItemsSource = category.Playlists;
            }
        }

        void OnListSwiped(System.Object sender, SwipedEventArgs e)
        {
            // Any direction other than Right, including Up or Down, is logged as a left swipe.
            if (e.Direction == SwipeDirection.Right)
            {
                UserInteractionAnalyticTracking.TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Swipe,
                    UserInteractionAnalyticTracking.InteractiveElement.SwipeCategoryRight);
            }
            else
            {
                UserInteractionAnalyticTracking.TrackInteraction(
                    UserInteractionAnalyticTracking.Type.Swipe,
                    UserInteractionAnalyticTracking.InteractiveElement.SwipeCategoryLeft);
            }
        }
    }
}
