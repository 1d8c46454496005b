/*
 * Shows one topic's name and a row of playlist controls, one per playlist, in a grid of 100-unit
 * columns. Setting Topic, directly or through the binding context, reruns UpdateView, which reuses
 * grid children by index and hides the ones left over.
 */
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.WisdomsCorner;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Themes;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicSearchRenderer : ContentView
    {
        TopicDefinition topic;
        public TopicDefinition Topic
        {
            get
            {
                return topic;
            }
            set
            {
                topic = value;
                UpdateView();
            }
        }
        public TopicSearchRenderer()
        {
            InitializeComponent();
        }
        void UpdateView()
        {
            // A null topic, such as a binding context that is not a TopicDefinition, leaves the
            // previous name and playlists on screen.
            if (topic != null)
            {
                TopicName.Text = topic.Name;
                for (int i = 0; i < topic.Playlists.Count; ++i)
                {
                    var playlist = topic.Playlists[i];
                    // Children are matched to playlists by position, and child i sits in column i
                    // because it was added that way below.
                    if (i < PlaylistHolder.Children.Count)
                    {
                        var child = PlaylistHolder.Children[i];
                        child.BindingContext = playlist;
                        child.IsVisible = true;
                    }
                    else
                    {
                        var c = new Components.Playlists.SimplePlaylistControl();
                        // Each new control gets its own 100-wide column at index i.
                        PlaylistHolder.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
                        Grid.SetColumn(c, i);
                        c.WidthRequest = 100;
                        c.BindingContext = playlist;
                        PlaylistHolder.Children.Add(c);
                    }
                }
                // Leftover children are hidden rather than removed so later topics can reuse them.
                // For example, with 5 children and 3 playlists, children 0–2 are shown and 3–4 are
                // hidden.
                for (int i = topic.Playlists.Count; i < PlaylistHolder.Children.Count; ++i)
                {
                    PlaylistHolder.Children[i].IsVisible = false;
                }
            }
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Topic = BindingContext as TopicDefinition;
            UpdateView();
        }
    }
}
