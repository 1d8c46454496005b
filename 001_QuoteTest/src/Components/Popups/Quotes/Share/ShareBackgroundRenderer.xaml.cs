/*
 * Shows one share background option as a square tile with its image and color taken from the
 * binding context, and reports that option to subscribers when tapped. The visuals are refreshed
 * each time the binding context changes, and the frame is resized whenever the view's width
 * changes.
 */
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Quotes.Share
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareBackgroundRenderer : ContentView
    {
        public ShareBackgroundRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A context of any other type, or null, leaves the image and color as they were.
            var data = BindingContext as ShareBackgroundSource;
            if(data != null)
            {
                Image.Source = data.ImageSource;
                ImageFrame.BackgroundColor = data.BackgroundColor;
            }
        }

        public event EventHandler<ShareBackgroundSource> OnItemClicked;

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var data = BindingContext as ShareBackgroundSource;
            // Listeners get null when the context is not a ShareBackgroundSource, and they run
            // before the click animation starts.
            OnItemClicked?.Invoke(this, data);

            AnimationUtils.ButtonClickAnimation(this);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (string.IsNullOrEmpty(propertyName))
                return;

            // Using the width for both sides keeps the frame square, so a width of 120 gives a 120
            // by 120 frame.
            if(propertyName == nameof(Width))
            {
                ImageFrame.WidthRequest = Width;
                ImageFrame.HeightRequest = Width;
            }
        }
    }
}
