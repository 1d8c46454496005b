/*
 * A carousel step that shows a foreground and a background image and moves on when its button is
 * clicked. Image sources are assigned only in PreloadImages; AfterHide clears them, evicts both
 * from the memory cache and runs garbage collection on the main thread. Layout happens at a fixed
 * design width and is then scaled, while the foreground image is sized from its loaded pixels and
 * re-centred vertically whenever its holder resizes.
 */
using System;
using FFImageLoading;
using Cache = FFImageLoading.Cache;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelfAwarenessStudyStep : BaseCarouselStep
    {
        public string ImageSource { get; set; }
        /// <summary>
        /// Default background, used unless a caller sets another before PreloadImages runs.
        /// </summary>
        public string BackgroundImageSource { get; set; } = "habit_bg_3.png";

        public SelfAwarenessStudyStep()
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
            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;

            // Eviction uses the same strings that were assigned as Source, and neither call is
            // awaited.
            ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, Cache.CacheType.Memory, false);
            ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImageSource, Cache.CacheType.Memory, false);
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }
        
        private void cachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                // Requests 75% of the original pixel size, e.g. a 400x300 image becomes 300x225.
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.75;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.75;
            });
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            // Children are always laid out at MadeForWidth, then MainHolder is stretched
            // horizontally and the other two holders vertically by the same factor.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }
        
        private void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Both width and height changes re-centre the image; all other properties are ignored.
            if (VisualElement.HeightProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
            else if (VisualElement.WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
        }
        
        private void UpdateImageTranslation()
        {
            // Example: holder height 500 and request 225 give a downward shift of 137.5.
            cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2;
        }
    }
}
