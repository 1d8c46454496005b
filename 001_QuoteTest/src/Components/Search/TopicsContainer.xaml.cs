/*
 * Hosts the search page's topic list, draws each topic with a TopicSearchRenderer and fades the
 * list in on its first fill. It also reports vertical swipes to analytics, and the constructor
 * fills the list at once from the shared WisdomCornerModel search content.
 */
using Newtonsoft.Json;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.WisdomsCorner;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Themes;
using SkiaSharp;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Search
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TopicsContainer : ContentView
	{

        public TopicsContainer()
        {
            InitializeComponent();
            // Each item's binding context becomes its TopicDefinition, and the renderer reads it
            // in OnBindingContextChanged.
            TopicList.ItemTemplate = new DataTemplate(() => {
                return new TopicSearchRenderer()
                {
                    Padding = new Thickness(0, 15, 0, 0)
                };
            });
            UpdateTopics(WisdomCornerModel.Instance.SearchPageContentWrapper.Topics);
		}
        public bool Initialized { get; private set; }
        public async void UpdateTopics(List<TopicDefinition> topics)
        {
            // Only the first call has an effect. The flag is set before the await, so later calls,
            // even with other topics, are ignored.
            if (Initialized == false)
            {
                Initialized = true;
                TopicList.Opacity = 0;

                TopicList.ItemsSource = topics;
                await TopicList.FadeTo(1, 400);
            }
        }

        void OnListSwiped(object sender, SwipedEventArgs e)
        {
            if (e.Direction == SwipeDirection.Up)
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollSearchTopicUp);
            }
            else
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollSearchTopicDown);
            }
        }
    }
}
