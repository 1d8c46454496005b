/*
 * A tappable home-screen view that opens the add-principle popup over the full principle list. It
 * also keeps a dotted image sized to its holder's width while preserving the image's own aspect
 * ratio. That ratio is taken from the image's load-success event and reapplied whenever the width
 * changes.
 */
using System.ComponentModel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Principles;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Popups.Principles;

namespace QuoteTest.Components.HomePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPrincipleHomeButton : ContentView
    {
        /// <summary>
        /// Height-to-width ratio of the image; it starts at 1, so the image is square until a load
        /// succeeds.
        /// </summary>
        private double imageAspect = 1;
        public AddPrincipleHomeButton()
        {
            InitializeComponent();
        }

        private async void OnTapped(object sender, System.EventArgs e)
        {
            await AddPrinciplePopup.AddPrincipleWithChoosingList(true,PrinciplesModel.Instance.AllMyPrincipleList);
        }

        private void BindableObject_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImage();
            }
        }

        private void UpdateImage()
        {
            DottedImage.WidthRequest = MainHolder.Width;
            DottedImage.HeightRequest = MainHolder.Width * imageAspect;
        }

        private void DottedImage_OnSuccess(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            // The cast to double avoids integer division: an image 300 high and 600 wide gives
            // 0.5.
            imageAspect = (double)e.ImageInformation.OriginalHeight / e.ImageInformation.OriginalWidth;
            // The resize is dispatched to the main thread because it sets view properties; the
            // returned task is not awaited.
            Device.InvokeOnMainThreadAsync(UpdateImage);
        }
    }
}
