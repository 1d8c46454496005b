/*
 * Shows a square, tappable mood icon whose image is looked up in the app's mood settings each time
 * MoodIcon is set or Refresh is called. A tap plays a click animation and raises OnTapped with the
 * current icon. Select and Deselect swap only the frame background between dynamic resources, and
 * the height is kept equal to the width.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;

namespace QuoteTest.Components.Popups.Moods.Steps.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodRankRenderer : ContentView, IRefreshableRenderer
    {
        /// <summary>
        /// Assign this through MoodIcon so the image is reloaded.
        /// </summary>
        private MoodIcon moodIcon;

        public event EventHandler<MoodIcon> OnTapped;

        public MoodRankRenderer()
        {
            InitializeComponent();
        }

        public Thickness MoodPadding
        {
            get => MainFrame.Padding;
            set => MainFrame.Padding = value;
        }

        public MoodIcon MoodIcon
        {
            get => moodIcon;
            set
            {
                moodIcon = value;
                UpdateIcon();
            }
        }

        /// <summary>
        /// Setting false does nothing; only true changes the frame, making its background and
        /// border transparent.
        /// </summary>
        public bool HideFrame
        {
            get => MainFrame.BackgroundColor != Color.Transparent;
            set
            {
                if (value)
                {
                    MainFrame.BackgroundColor = Color.Transparent;
                    MainFrame.BorderColor = Color.Transparent;
                }
            }
        }

        void UpdateIcon()
        {
            var info = AppMechanics.Instance.moodsSettings.GetByMoodIconId(moodIcon);

            // If the lookup finds nothing, the image source becomes null and the image is cleared.
            MoodImage.Source = info?.Image;
        }

        void Tapped(object sender, EventArgs args)
        {
            AnimationUtils.ButtonClickAnimation(this);
            // The sender is this renderer, and handlers receive the icon current at tap time.
            OnTapped?.Invoke(this, MoodIcon);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // This keeps the view square. For example, a layout width of 64 sets HeightRequest to
            // 64.
            if (WidthProperty.PropertyName.Equals(propertyName))
            {
                HeightRequest = Width;
            }
        }

        public void Select()
        {
            // This replaces any background set earlier, including the transparent one from
            // HideFrame.
            MainFrame.SetDynamicResource(Frame.BackgroundColorProperty, "ReflectPrimaryVariant");
        }

        /// <summary>
        /// Re-runs the mood settings lookup for the current icon without changing it.
        /// </summary>
        public void Refresh()
        {
            UpdateIcon();
        }

        public void Deselect()
        {
            MainFrame.SetDynamicResource(Frame.BackgroundColorProperty, "GrayBackgroundColor");
        }
    }
}
