/*
 * A carousel step that shows a foreground image over a background image. PreloadImages assigns
 * both sources, and AfterHide clears them, hides both views, drops both cache entries from memory
 * and runs a garbage collection. When the foreground image loads, it is sized to 75% of its
 * original size, and it is moved to sit vertically centred in ImageHolder each time that holder's
 * height or width changes.
 */
using System;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using static FFImageLoading.Forms.CachedImageEvents;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelfAwarenessHabitExplanationStep : BaseCarouselStep
    {
        /// <summary>
        /// No default here, unlike the background, so it should be set before PreloadImages runs.
        /// </summary>
        public string ImageSource { get; set; }
        public string BackgroundImageSource { get; set; } = "habit_bg_1.png";

        public SelfAwarenessHabitExplanationStep()
        {
            InitializeComponent();
        }

        protected override View BtnNextView => BtnNext;

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);

            cachedImage.Source = ImageSource;
            backgroundImage.Source = BackgroundImageSource;
        }

        public override void AfterHide(object ftueData)
        {
            base.AfterHide(ftueData);

            // The views are cleared before the cache entries are invalidated, so they no longer
            // show those images; the invalidation calls are not awaited.
            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;

            ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, CacheType.Memory, false);
            ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImageSource, CacheType.Memory, false);
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        private void cachedImage_Success(object sender, SuccessEventArgs e)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                // For example, an 800x600 image gets a requested size of 600x450.
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.75;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.75;
            });
        }

        private void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (HeightProperty.PropertyName.Equals(e.PropertyName))
                UpdateImageTranslation();
            else if (WidthProperty.PropertyName.Equals(e.PropertyName))
                UpdateImageTranslation();
        }

        private void UpdateImageTranslation()
        {
            // For example, a holder height of 500 and a requested height of 450 give a
            // TranslationY of 25.
            cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            // Children are laid out at the design width, then the holders are scaled by the factor
            // worked out for the real width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.ScaleX  = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }
    }
}
