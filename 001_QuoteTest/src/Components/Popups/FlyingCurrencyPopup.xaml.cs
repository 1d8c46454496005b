/*
 * Shows a popup in which ExprienceImage flies from the screen position of one view to that of
 * another, shrinking as it goes, then closes itself and runs an optional callback. Show pushes the
 * page through PopupManager. OnAppearing starts the flight once. StartAnimationFlow places the
 * image, animates it, removes the page and only then invokes the callback.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyingCurrencyPopup : PopupPage
    {
        View sourceImage;
        View targetView;
        Action callback;

        /// <summary>
        /// Set on first appearance so that later OnAppearing calls do not restart the flight.
        /// </summary>
        bool shownAnimation;

        public FlyingCurrencyPopup(View sourceImage, View targetView, Action callback = null)
        {
            InitializeComponent();

            this.sourceImage = sourceImage;
            this.targetView = targetView;
            this.callback = callback;
        }
        public static Task Show(View sourceImage, View targetView, Action callback = null)
        {
            return PopupManager.PushModalAsync(new FlyingCurrencyPopup(sourceImage, targetView, callback), true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!shownAnimation)
            {
                shownAnimation = true;
                StartAnimationFlow();
            }
        }

        async void StartAnimationFlow()
        {
            // Pauses 50 ms before reading positions, since every translation below is worked out
            // from the image's laid-out coordinates.
            await Task.Delay(50);

            Coordinates experienceImageCoordinates = ViewUtility.GetScreenCoordinates(ExprienceImage);

            //Position Flying Image at source
            if (sourceImage != null)
            {
                Coordinates sourceLocation = ViewUtility.GetScreenCoordinates(sourceImage);
                // Translation is an offset from the layout position, so an image at (100, 200)
                // with the source at (30, 50) gets (-70, -150) and sits on the source.
                ExprienceImage.TranslationX = sourceLocation.X - experienceImageCoordinates.X;
                ExprienceImage.TranslationY = sourceLocation.Y - experienceImageCoordinates.Y;
            }

            ExprienceImage.Opacity = 1;

            Coordinates targetLocation = ViewUtility.GetScreenCoordinates(targetView);

            //Fly to target image
            double translateX = targetLocation.X - experienceImageCoordinates.X;
            double translateY = targetLocation.Y - experienceImageCoordinates.Y;

            uint animationLength = (uint)600;

            var translateTo = ExprienceImage.TranslateTo(translateX, translateY, animationLength);
            var scaleTo = ExprienceImage.ScaleTo(0.5f, animationLength);
            await Task.WhenAll(translateTo, scaleTo);

            // The page is hidden before removal, and the callback runs only after removal
            // completes.
            this.Opacity = 0;
            await PopupManager.RemovePageAsync(this);
            callback?.Invoke();
            
        }



    }
}
