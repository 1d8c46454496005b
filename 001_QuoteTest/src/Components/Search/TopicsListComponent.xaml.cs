/*
 * Shows a list of topics and, when one is tapped, expands a panel listing that topic's playlists;
 * tapping the same topic again collapses it. Topic views report themselves through a creation
 * event into childrenAdded, which SelectedTopic searches to map the list's selected item back to
 * its view. Setting Topics clears the selection, and UpdateView hides or fills the panel from
 * whichever topic is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static QuoteTest.Scripts.Utilities.Analytics.UserInteractionAnalyticTracking;

namespace QuoteTest.Components.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicsListComponent : ContentView
    {
		/// <summary>
		/// Topic views seen so far; SelectedTopic finds the one whose Topic equals the list's
		/// selected item.
		/// </summary>
		List<TopicComponent> childrenAdded = new List<TopicComponent>();

		/// <summary>
		/// When false, the next created topic view is passed over and not recorded; on Android it
		/// starts true, so every view is recorded.
		/// </summary>
		bool addedFirstOne = false;
        /// <summary>
        /// Ctor
        /// </summary>
        public TopicsListComponent()
        {
            InitializeComponent();

			childrenAdded.Clear();

			if(Device.RuntimePlatform == Device.Android)
			{
				addedFirstOne = true;
			}
        }

		void OnCreatedTopicForSearch(object sender, EventArgs e)
		{
			TopicComponent topic = sender as TopicComponent;

			// A view already in the list is not added twice.
			if(topic != null && !childrenAdded.Contains(topic))
			{
				if(!addedFirstOne)
				{
					addedFirstOne = true;
					return;
				}

				childrenAdded.Add(topic);
			}
		}

        TopicComponent SelectedTopic
        {
            get
            {
                if (topicList.SelectedItem == null)
                    return null;

                var topicDef = topicList.SelectedItem;
                // If the selected item's view was never recorded, this returns null even though
                // the list has a selection.
                foreach (TopicComponent t in childrenAdded)
                {
                    if (t.Topic == topicDef)
                        return t;
                }
                return null;
            }
            set
            {
                // The list selection holds the topic definition, not the view; null clears it.
                topicList.SelectedItem = value?.Topic;
            }
        }

        public List<TopicDefinition> Topics
        {
            set
            {
                // Assigning the same list instance again keeps the current selection.
                if(topicList.ItemsSource != value)
                {
                    topicList.ItemsSource = value;
                    SelectedTopic = null;
                    UpdateView();
                }

            }
        }

        async void OnTopicClickedHandler(object sender, EventArgs e)
        {
			// track analytics
			UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, InteractiveElement.SearchTopic);

            var clickedTopic = sender as TopicComponent;

            // Second tap on the selected topic collapses the panel from its height to 0 over 400
            // ms, then restores HeightRequest so the next expansion has a height to reach, while
            // UpdateView hides the panel.
            if (clickedTopic == SelectedTopic)
            {
                SelectedTopic = null;

                var animation = new Animation();
                var currentHeight = topicPlaylistsHolder.Height;
                var anim2 = new Animation(val => {
                            topicPlaylistsHolder.HeightRequest = val;
                        }, currentHeight, 0, Easing.SpringIn);
                animation.Add(0,1,anim2);

                animation.Commit(this, "animateDeselect", 16, 400, finished: (val, finished) => {
					topicPlaylistsHolder.HeightRequest = currentHeight;
                    UpdateView();
                    clickedTopic.SetSelected(false);
                });

                return;
            }

            // Relies on ItemsSource being the List given to Topics.
            var index = (topicList.ItemsSource as List<TopicDefinition>).IndexOf(clickedTopic.Topic);
            topicList.ScrollTo(index, -1, ScrollToPosition.MakeVisible, true);

            if (SelectedTopic != null)
                SelectedTopic.SetSelected(false);

            // No previous selection means the panel is closed, so it opens with an animation;
            // otherwise only its contents are swapped.
            if(SelectedTopic == null)
            {
                // do initial animation
                SelectedTopic = clickedTopic;
                SelectedTopic.SetSelected(true, async () =>
                {
					UpdateView();

					await Task.Delay(10);

					var animation = new Animation();

					// due to changes in layout (being done for layer over search box, 
					// i cant animate from 0-1 (responses will be atop search box), going
					// to have to increment by pixel instead
					// i also need to know the expanded height i want to reanimate to so save value for animation
					var currentHeight = topicPlaylistsHolder.Height;
					topicPlaylistsHolder.HeightRequest = 0;

					await Task.Delay(100);

					var anim = new Animation(val => {
						contentParent.Margin = new Thickness(0,0,0,0);
						// UpdateView set opacity to 0, so the panel stays invisible until it has
						// grown past 5 units.
						if(val > 5)
							topicPlaylistsHolder.Opacity = 1;
						topicPlaylistsHolder.HeightRequest = val;
						Console.WriteLine(val);
					}, 0, currentHeight, Easing.SpringIn);
					animation.Add(0,1,anim);
					animation.Commit(this, "animateSelect", 16, 400);
                });
            }
            else
            {
                SelectedTopic = clickedTopic;
                UpdateView();

				contentParent.Margin = new Thickness(0,0,0,0);
                topicPlaylistsHolder.Opacity = 1;
                SelectedTopic.SetSelected(true);
            }
        }

        void UpdateView()
        {
            if (SelectedTopic == null)
            {
                topicPlaylistsHolder.IsVisible = false;
                return;
            }

            topicPlaylistList.ItemsSource = SelectedTopic.Topic.Playlists;
            topicPlaylistList.ScrollTo(0,-1, ScrollToPosition.MakeVisible, true);
            // Callers raise opacity to 1 again, either during the open animation or directly when
            // switching topics.
            topicPlaylistsHolder.Opacity = 0;
            topicPlaylistsHolder.IsVisible = true;
        }
    }
}
