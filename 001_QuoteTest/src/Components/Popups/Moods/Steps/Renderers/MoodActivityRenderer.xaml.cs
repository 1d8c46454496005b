/*
 * Shows one activity as a tile with its image and name, colored by whether it is selected. The
 * bound MoodActivityData drives the display, and a tap flips IsSelected on that same object and
 * redraws. The change stays on the bound object, so whoever supplied it can read the selection
 * back.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Scripts.Messages.AppMechanics;
using FFImageLoading.Forms;

namespace QuoteTest.Components.Popups.Moods.Steps.Renderers
{
    /// <summary>
    /// The renderer's tap handler changes this item in place. Its plain fields raise no change
    /// notification, so the view redraws only through its own calls.
    /// </summary>
    public class MoodActivityData
    {
        public FeelingActivityData Info;
        public bool IsSelected;
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodActivityRenderer : ContentView
    {
        public MoodActivityRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other kind of binding context is ignored, and the view keeps what it last
            // showed.
            var moodActivityData = BindingContext as MoodActivityData;

            if (moodActivityData != null)
            {
                UpdateView(moodActivityData);
            }
        }

        void UpdateView(MoodActivityData moodActivityData)
        {
            Image.Source = moodActivityData.Info.Image;
            NameLabel.Text = moodActivityData.Info.Name;

            // Dynamic resources let the colors follow later resource dictionary changes. When
            // selected, the frame uses "ReflectPrimaryColor" with "AlwaysWhite" text.
            MainFrame.SetDynamicResource(Frame.BackgroundColorProperty, moodActivityData.IsSelected ? "ReflectPrimaryColor" : "GrayBackgroundColor");
            NameLabel.SetDynamicResource(Label.TextColorProperty, moodActivityData.IsSelected ? "AlwaysWhite" : "DefaultTextColor");
        }

        void OnTapped(object sender, EventArgs e)
        {
            var moodActivityData = BindingContext as MoodActivityData;

            if (moodActivityData != null)
            {
                // Repeated taps alternate between states. The explicit UpdateView call is needed
                // because changing a field does not rebind.
                moodActivityData.IsSelected = !moodActivityData.IsSelected;
                UpdateView(moodActivityData);
            }
        }
    }
}
