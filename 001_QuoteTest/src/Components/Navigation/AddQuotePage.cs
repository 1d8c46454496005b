/*
 * Lets the user create a quote by typing it or by taking a photo with the camera or choosing one
 * from the gallery. Each entry point first checks the library's quote limit. Photos go through an
 * image cropper, and the cropped file is sent to text recognition; the text it returns prefills an
 * EditQuotePopup. The photo handlers push a loading popup that must be popped on every exit,
 * either directly or in passPhotoToCrop. The page is laid out at a fixed reference width and then
 * scaled.
 */
using Acr.UserDialogs;
using FFImageLoading.Forms;
using HtmlAgilityPack;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using PanCardView.EventArgs;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.TutorialStep;
using QuoteTest.Scripts.Payments;
using static QuoteTest.Scripts.Payments.GoPremiumReasonsExtensions;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Stormlion.ImageCropper;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using XLabs.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AddQuotePage : ContentPage, RNavigationPage
    {
        /// <summary>
        /// Holds the latest camera or gallery photo, then is replaced in OnCrop by a file at the
        /// cropped image path.
        /// </summary>
        MediaFile photo;

        /// <summary>
        /// Created once in the constructor, started in OnAppearing and disposed in the finalizer.
        /// </summary>
        AddQuoteTutorial addQuoteTutorial;
        public AddQuotePage()
        {
            InitializeComponent();
            this.addQuoteTutorial = new AddQuoteTutorial(this);
        }

        /// <summary>
        /// Typed-quote entry point: runs the same limit check as the photo handlers, then opens an
        /// EditQuotePopup for a new, empty Quote.
        /// </summary>
        async void AddQuote(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.AddQuoteText);
            AnimationUtils.ButtonClickAnimation(sender as View);

            // When the limit is reached, users who have not unlocked all features get the premium
            // prompt. Users who have unlocked everything see the maximum-reached toast instead.
            if (!LibraryModel.Instance.CanCreateQuote)
            {
                if (!UserModel.Instance.HasUnlockedAllFeatures)
                {
                    GoPremiumReasons.AddQuoteFromCamera.ClickedLockedContent();
                    return;
                }

                await PopupManager.PushModalAsync(new Toast("You reached maximum number of created wisdoms!", "\uF341", null, null));
                return;
            }

            await PopupManager.PushModalAsync(new EditQuotePopup(new Quote(), true));
        }

        /// <summary>
        /// Camera entry point: after the limit check, a successfully taken photo is passed to
        /// passPhotoToCrop.
        /// </summary>
        async void GetPhotoClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.AddQuoteCamera);
            AnimationUtils.ButtonClickAnimation(sender as View);

            if (!LibraryModel.Instance.CanCreateQuote)
            {
                if (!UserModel.Instance.HasUnlockedAllFeatures)
                {
                    GoPremiumReasons.AddQuoteFromCamera.ClickedLockedContent();
                    return;
                }

                await PopupManager.PushModalAsync(new Toast("You reached maximum number of created wisdoms!", "\uF341", null, null));
                return;
            }

            try
            {
                // The media helper is initialized before the camera availability check and the
                // capture call.
                await CrossMediaUtil.Instance.Initialize();

                // This loading popup stays open on success until passPhotoToCrop pops it. Each
                // early return below pops it itself, so the modal stack stays balanced.
                await PopupManager.PushModalAsync(new LoadingPopupPage("Preparing camera..."));

                if (CrossMedia.Current.IsCameraAvailable)
                {
                    photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "Invoices",
                        Name = "Invoice.jpg",
                        AllowCropping = true,
                        SaveMetaData = false
                    });


                }
                else
                {
                    await PopupManager.PopModalAsync();

                    return;
                }

                // TakePhotoAsync returns null when the user cancels the camera, so the popup is
                // closed and nothing else happens.
                if (photo == null)
                {
                    await PopupManager.PopModalAsync();

                    return;
                }

                passPhotoToCrop(photo);
            }
            catch (MediaPermissionException)
            {
                // A missing camera permission closes the loading popup before showing the settings
                // alert.
                await PopupManager.PopModalAsync();
                await PopupManager.PushModalAsync(Toast.Alert("It seems that we do not have permission to access your Camera. Please enable it in Settings.", null));
            }
            catch (Exception ex)
            {
                // Any other failure is reported to App Center Crashes and closes the popup without
                // showing a message.
                Crashes.TrackError(ex);
                await PopupManager.PopModalAsync();
                return;
            }
        }
        /// <summary>
        /// Registers the cropper's failure and success callbacks before Show is called. It pops the
        /// loading popup pushed by the calling handler, then waits briefly before showing the
        /// cropper on this page.
        /// </summary>
        async void passPhotoToCrop(MediaFile photo)
        {
            CrossMediaUtil.Instance.InitImageCropper();

            Stormlion.ImageCropper.ImageCropper.Current.Faiure = onFailedCrop;
            Stormlion.ImageCropper.ImageCropper.Current.SelectSourceTitle = photo.Path;
            Stormlion.ImageCropper.ImageCropper.Current.Success = OnCrop;

            await PopupManager.PopModalAsync();

            await Task.Delay(1);

            Stormlion.ImageCropper.ImageCropper.Current.Show(this, photo.Path);
        }

        /// <summary>
        /// Failure callback for the cropper with an empty body. The loading popup is already closed
        /// by this point, so a failed crop just leaves the page as it was.
        /// </summary>
        async void onFailedCrop()
        {

        }

        /// <summary>
        /// Gallery entry point, following the same flow as the camera handler. An unsupported
        /// picker and a thrown exception both lead to the gallery permission alert.
        /// </summary>
        async void OnPickPhotoClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.AddQuoteGallery);
            AnimationUtils.ButtonClickAnimation(sender as View);

            if (!LibraryModel.Instance.CanCreateQuote)
            {
                if (!UserModel.Instance.HasUnlockedAllFeatures)
                {
                    GoPremiumReasons.CreatePlaylist.ClickedLockedContent();
                    return;
                }

                await PopupManager.PushModalAsync(new Toast("You reached maximum number of created wisdoms!", "\uF341", null, null));
                return;
            }
            await CrossMediaUtil.Instance.Initialize();

            await PopupManager.PushModalAsync(new LoadingPopupPage("Preparing gallery..."));

            try
            {
                if (CrossMedia.Current.IsPickPhotoSupported)
                {
                    photo = await Plugin.Media.CrossMedia.Current.PickPhotoAsync();
                }
                else
                {
                    await PopupManager.PopModalAsync();
                    await PopupManager.PushModalAsync(Toast.Alert("It seems that we do not have permission to access your Gallery. Please enable it in Settings.", null));

                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged through AnalyticsTracker with a message.
                AnalyticsTracker.TrackError(ex, "Failed to pick photo!");
                await PopupManager.PopModalAsync();
                await PopupManager.PushModalAsync(Toast.Alert("It seems that we do not have permission to access your Gallery. Please enable it in Settings.", null));

                return;
            }

            // A null photo means the picker was cancelled, so the popup is closed and the method
            // returns.
            if (photo == null)
            {
                await PopupManager.PopModalAsync();

                return;
            }

            passPhotoToCrop(photo);
        }

        /// <summary>
        /// Cropper success callback, where returnValue is the path of the cropped image. The whole
        /// file is read into a byte array sized to the stream length, so a 250,000-byte file gives
        /// a 250,000-byte array. That array is passed to the TextRecognizer.
        /// </summary>
        async void OnCrop(string returnValue)
        {
            try
            {
                await PopupManager.PushModalAsync(new LoadingPopupPage("Processing image..."));

                photo = new MediaFile(returnValue, () => new FileStream(returnValue, FileMode.Open, FileAccess.Read));

                var stream = photo.GetStream();

                byte[] imageAsBytes = new byte[stream.Length];

                stream.Read(imageAsBytes, 0, (int)stream.Length);

                // The recognizer is resolved from the XLabs container on each call, so an
                // implementation must be registered before any crop completes.
                var text = await Resolver.Resolve<TextRecognizer>().Recognize(imageAsBytes);

                if (text != null)
                {
                    await PopupManager.PopModalAsync();
                    // Waits one millisecond between popping the loading popup and pushing the
                    // editor.
                    await Task.Delay(TimeSpan.FromSeconds(0.001));
                    await PopupManager.PushModalAsync(new EditQuotePopup(new Quote() { text = text }, true));
                }
                else
                {
                    // A null result is treated the same as an exception: the popup is closed and
                    // an OCR failure alert is shown.
                    await PopupManager.PopModalAsync();
                    await DisplayAlert("Alert", "Failed to do OCR", "OK");
                }

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await PopupManager.PopModalAsync();
                await DisplayAlert("Alert", "Failed to do OCR", "OK");
            }
        }

        /// <summary>
        /// Children are laid out at the 414 reference width and at the height divided by scale, and
        /// MainContent is then scaled up. For example, a width of 828 gives a scale of 2, so the
        /// layout is 414 wide and height/2 tall, drawn at twice that size. A width of 0 gives a
        /// scale of 0, which is reset to 1 so the height is not divided by zero.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double standardWidth = 414;
            double scale = width / standardWidth;
            if (scale <= 0)
                scale = 1;

            base.LayoutChildren(x, y, standardWidth, height / scale);

            MainContent.Scale = scale;
        }

        /// <summary>
        /// Takes an Acr.UserDialogs prompt result and does nothing if the prompt was cancelled.
        /// Otherwise it opens the editor with the entered text.
        /// </summary>
        async void SaveTextFromImage(PromptResult result)
        {
            if (!result.Ok) return;

            await PopupManager.PushModalAsync(new EditQuotePopup(new Quote() { text = result.Text }, true));
        }

        /// <summary>
        /// RNavigationPage hook with no behavior on this page.
        /// </summary>
        public void OnSelected()
        {

        }

        /// <summary>
        /// RNavigationPage hook with no behavior on this page.
        /// </summary>
        public void OnDoubleTap()
        {

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Starts the tutorial on every appearance, not only the first.
            addQuoteTutorial.Start();
        }
        /// <summary>
        /// Disposes the tutorial when the page is finalized, if one was created.
        /// </summary>
        ~AddQuotePage()
        {
            if (addQuoteTutorial != null)
            {
                addQuoteTutorial.Dispose();
            }
        }
    }

}
