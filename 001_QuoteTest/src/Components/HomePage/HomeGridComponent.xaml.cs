/*
 * A home-page tile that shows a feature's background picture, switching to a locked picture while
 * the feature is not unlocked, and carries a notification badge and a tap event. The bindable
 * colour, image-source and feature-id properties feed OnPropertyChanged, which applies the colour
 * to the frame and re-picks the picture for any of the other three. The constructor also
 * subscribes to the user model's level-up and feature-stats events, so the picture is re-picked
 * when progress changes. A tap raises OnTapped first and then marks the badge as seen.
 */
using System;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities.NotificationBadges;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Utilities.Components;

namespace QuoteTest.Components.HomePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeGridComponent : ContentView
    {
        public readonly static BindableProperty FrameBackgroundColorProperty =
            BindableProperty.Create("FrameBackgroundColor",
                typeof(Color),
                typeof(HomeGridComponent));

        public readonly static BindableProperty BackgroundImageSourceProperty =
            BindableProperty.Create("BackgroundImageSource",
                typeof(string),
                typeof(HomeGridComponent));

        public readonly static BindableProperty LockedBackgroundImageSourceProperty =
            BindableProperty.Create("LockedBackgroundImageSource",
                typeof(string),
                typeof(HomeGridComponent));

        /// <summary>
        /// The feature id is the key ProgressionUtil checks to choose between the normal and locked
        /// pictures.
        /// </summary>
        public readonly static BindableProperty FeatureIdProperty =
            BindableProperty.Create("FeatureId",
                typeof(FeatureId),
                typeof(HomeGridComponent));

        public event EventHandler OnTapped;

        public string BackgroundImageSource
        {
            get => (string) GetValue(BackgroundImageSourceProperty);
            set { SetValue(BackgroundImageSourceProperty, value); }
        }
        
        public string LockedBackgroundImageSource
        {
            get => (string) GetValue(LockedBackgroundImageSourceProperty);
            set { SetValue(LockedBackgroundImageSourceProperty, value); }
        }

        public FeatureId FeatureId
        {
            get => (FeatureId) GetValue(FeatureIdProperty);
            set { SetValue(FeatureIdProperty, value); }
        }
        
        /// <summary>
        /// BadgeType and TitleText are not bindable and hold no value of their own; they read and
        /// write the named child views directly.
        /// </summary>
        public NotificationBadgeType BadgeType
        {
            get => BadgeView.BadgeType;
            set { BadgeView.BadgeType = value; }
        }
        
        public Color FrameBackgroundColor
        {
            get => (Color) GetValue(FrameBackgroundColorProperty);
            set { SetValue(FrameBackgroundColorProperty, value); }
        }

        public string TitleText
        {
            get => Title.Text;
            set { Title.Text = value; }
        }

        public HomeGridComponent()
        {
            InitializeComponent();

            // These keep the tile in step with progress after it is built. Without them, a
            // level-up would leave the locked picture showing until one of the properties changed
            // again.
            // The handlers reach the tile only through a weak reference, so the long-lived model
            // does not keep a tile alive once its page is gone.
            var weakSelf = new WeakReference<HomeGridComponent>(this);
            UserModel.Instance.OnLevelUp += () => UpdateIfAlive(weakSelf);
            UserModel.Instance.FeatureStatsUpdated += () => UpdateIfAlive(weakSelf);
        }

        /// <summary>
        /// Static so that the event lambdas capture only the weak reference and not the tile
        /// itself; once the tile has been collected, the event does nothing.
        /// </summary>
        private static void UpdateIfAlive(WeakReference<HomeGridComponent> weakSelf)
        {
            HomeGridComponent tile;
            if (weakSelf.TryGetTarget(out tile))
            {
                tile.UpdateView();
            }
        }

        private void UpdateView()
        {
            UpdateBackground();
        }

        /// <summary>
        /// Subscribers run before the badge is marked seen, so if a handler throws, OnSeen is
        /// skipped.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            OnTapped?.Invoke(this, e);
            BadgeView.OnSeen();
        }

        private void UpdateBackground()
        {
            // Unlock state is read fresh on each call, so the picture is only as current as the
            // last property change or progress event that triggered this.
            if (ProgressionUtil.IsFeatureUnlocked(FeatureId))
            {
                BackgroundImage.Source = BackgroundImageSource;
            }
            else
            {
                BackgroundImage.Source = LockedBackgroundImageSource;
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A null property name matches none of these branches, and nothing is updated.
            if (FrameBackgroundColorProperty.PropertyName == propertyName)
            {
                FrameHolder.BackgroundColor = FrameBackgroundColor;
                return;
            }

            // Both image sources and the feature id all route to UpdateBackground. Whichever of
            // them is set last, the shown picture reflects all three current values, so XAML can
            // set them in any order.
            if (BackgroundImageSourceProperty.PropertyName.Equals(propertyName))
            {
                UpdateBackground();
                return;
            }
            
            if (LockedBackgroundImageSourceProperty.PropertyName.Equals(propertyName))
            {
                UpdateBackground();
                return;
            }

            if (FeatureIdProperty.PropertyName.Equals(propertyName))
            {
                UpdateBackground();
            }
        }
    }
}
