/*
 * Shows one topic's name and image in a Xamarin.Forms view and animates it between a selected and
 * an unselected look. Setting Topic, directly or through a TopicDefinition binding context, fills
 * the label and image and starts the unselected animation. Taps are passed on through
 * OnClickedHandler. When IsForSearch is set, binding also raises OnCreatedTopicForSearch and, if
 * ParentCollectionView already has this topic selected, animates to selected. IsForSearch and
 * ParentCollectionView therefore need to be set before the binding context arrives.
 */
using FFImageLoading.Forms;
using QuoteTest.Scripts.Models.Playlists;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicComponent : ContentView
    {
        public event EventHandler OnClickedHandler;
        public event EventHandler OnCreatedTopicForSearch;


        TopicDefinition topic;
        public CollectionView ParentCollectionView { get; set; }
        public TopicDefinition Topic
        {
            get => topic; set
            {
                topic = value;
                lblTitle.Text = topic.Name;
                // Clearing the source first makes the next assignment a property change even when
                // the new source equals the old one.
                topicImg.Source = null;
                topicImg.Source = topic.ImageSource;
                SetSelected(false);
            }
        }
        public bool IsForSearch { get; set; }
        void OnClicked(object sender, EventArgs args)
        {
            OnClickedHandler?.Invoke(sender, args);
        }

        public TopicComponent()
        {
            InitializeComponent();
        }

        public void SetSelected(bool isSelected, Action onFinished = null)
        {
            // A disabled view keeps its current look, and onFinished is not invoked.
            if (!IsEnabled) return;

            if (isSelected)
            {
                Animation animation = new Animation();

                var from = contentHolder.HeightRequest;
                // Height shrinks from its current value to 45 while the image fades out, both over
                // 300 ms at 16 ms frames.
                var heightStartAnimation = new Animation(d => contentHolder.HeightRequest = d, from, 45, Easing.SpringIn, null);
                var opacityStartAnimation = new Animation(d => topicImg.Opacity = d, 1, 0, Easing.SpringIn, null);

                animation.Add(0, 1, heightStartAnimation);
                animation.Add(0, 1, opacityStartAnimation);

                // The label colour, the onFinished callback and the bottom marker all wait until
                // the animation completes.
                animation.Commit(this, "animateSelect" + topic.Name, 16, 300, null, (val, finished) =>
                {

                    lblTitle.TextColor = (Color)Application.Current.Resources["TopicSelectedTextColor"];
                    onFinished?.Invoke();
                    selectedBottom.IsVisible = true;
                });

            }
            else
            {
                // Unlike selecting, the bottom marker is hidden at once rather than when the
                // animation ends.
                selectedBottom.IsVisible = false;
                Animation animation = new Animation();

                var from = contentHolder.HeightRequest;
                // Height grows back to 70 and the image fades in from 0 to 1.
                var heightEndAnimation = new Animation(d => contentHolder.HeightRequest = d, from, 70, Easing.SpringIn, null);
                var opacityEndAnimation = new Animation(d => topicImg.Opacity = d, 0, 1, Easing.SpringIn, null);

                animation.Add(0, 1, heightEndAnimation);
                animation.Add(0, 1, opacityEndAnimation);

                animation.Commit(this, "animateDeselect" + topic.Name, 16, 300, null, (val, finished) =>
                {
                    selectedBottom.IsVisible = false;
                    lblTitle.TextColor = (Color)Application.Current.Resources["TopicUnselectedTextColor"];
                    onFinished?.Invoke();
                });
            }
        }

        public LayoutOptions ContentHolderVerticalOptions { set => ContentHolder.VerticalOptions = value; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is TopicDefinition val)
            {
                Topic = val;

                // Topics outside search stop here, after being displayed.
                if (IsForSearch == false) return;

                OnCreatedTopicForSearch?.Invoke(this, null);
                if (ParentCollectionView == null) return;

                // The cast makes this a reference comparison with the selected item.
                if (ParentCollectionView.SelectedItem == (object)val)
                {
                    SetSelected(true);

                }
            }
        }
    }
}
