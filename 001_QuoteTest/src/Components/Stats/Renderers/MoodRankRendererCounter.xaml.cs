/*
 * Displays one mood-rank entry by copying the icon and count of a MoodRankCounterData binding
 * context into the MoodIcon and MoodCounterLabel child views.
 */
using QuoteTest.Components.Popups.Moods.Steps.Renderers;
using QuoteTest.Scripts.Messages.AppMechanics;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Stats.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodRankRendererCounter : ContentView
    {
        public MoodRankRendererCounter()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, null included, is ignored, so the icon and label keep
            // whatever values they last showed.
            if (BindingContext is MoodRankCounterData counterData)
            {
                MoodIcon.MoodIcon = counterData.MoodIcon;
                MoodCounterLabel.Text = counterData.Count.ToString();
            }
        }
    }
}
