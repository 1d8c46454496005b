/*
 * Shows a foreground image over a themed background as one carousel step, asks for notification
 * permissions when the next button is pressed, and records which button the user chose.
 * PreloadImages assigns both image sources, and AfterHide clears them and evicts them from the
 * memory cache. Each button handler sets clickToGivePermission before calling Next, and
 * TrackOnEnded later reports that value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FFImageLoading;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OneLastThingStep : Components.Utilities.NonScrollableCarousel.BaseCarouselStep
    {
        /// <summary>
        /// Reported by TrackOnEnded as "True" or "False". It stays false if the step ends without
        /// either button being pressed.
        /// </summary>
        private bool clickToGivePermission = false;
        public string ImageSource { get; set; }
        /// <summary>
        /// Used as a resource key through SetDynamicResource, not as a direct image path.
        /// </summary>
        public string BackgroundImageSource { get; set; } = "FtueHabitBg2";

        public OneLastThingStep()
        {
            InitializeComponent();
        }

        protected override View BtnNextView => BtnNext;

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);
            cachedImage.Source = ImageSource;
            backgroundImage.SetDynamicResource(FFImageLoading.Forms.CachedImage.SourceProperty, BackgroundImageSource);
        }

        public override void AfterHide(object ftueData)
        {
            base.AfterHide(ftueData);
            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, FFImageLoading.Cache.CacheType.Memory);
            // Reads the background's current source, so it must run before the source is nulled
            // just below, or the cache key would be null.
            ImageService.Instance.InvalidateCacheEntryAsync(backgroundImage.Source?.ToString(), FFImageLoading.Cache.CacheType.Memory);
            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        private void cachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                // Shows the image at three quarters of its pixel size, so 400x200 becomes 300x150.
                // This runs on the main thread because it changes layout properties.
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.75;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.75;
            });
        }

        private void ImageHolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (HeightProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
            else if (WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
        }

        private void UpdateImageTranslation()
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            // Children are laid out at the design width and then scaled: MainHolder horizontally,
            // ContentHolder and BottomView vertically.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            NotificationManager.RequestPermissions();
            // The flag is set as soon as the request is issued, whatever the user answers.
            clickToGivePermission = true;
            Next();
        }

        public override void TrackOnEnded(Dictionary<string, object> eventParams)
        {
            base.TrackOnEnded(eventParams);
            // Dictionary.Add throws if eventParams already holds this key.
            eventParams.Add("clickToGivePermission", clickToGivePermission.ToString());
        }

        private void OnIWillDoThisOnMyOwn(object sender, EventArgs e)
        {
            clickToGivePermission = false;
            Next();
        }
    }
}
