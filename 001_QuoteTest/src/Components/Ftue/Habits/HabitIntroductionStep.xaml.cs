/*
 * A carousel step that shows a foreground image over a themed background, moves to the next step,
 * and opens a SecureAccountPopup. PreloadImages assigns both image sources, and AfterHide releases
 * them by clearing sources, hiding the views, evicting memory-cache entries and triggering a
 * collection. When the foreground image loads, its requested size becomes the image's original
 * size, and holder size changes recenter it vertically.
 */
using System;
using System.ComponentModel;
using FFImageLoading;
using FFImageLoading.Forms;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitIntroductionStep : BaseCarouselStep
    {
        public string ImageSource { get; set; }

        public HabitIntroductionStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base class uses BottomView as this step's next-button view.
        /// </summary>
        protected override View BtnNextView => BottomView;

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);
            cachedImage.Source = ImageSource;
            // Bound as a dynamic resource, so the background follows whatever the resource key
            // currently maps to.
            backgroundImage.SetDynamicResource(CachedImage.SourceProperty, "FtueHabitBg1");
        }

        public override void AfterHide(object bindingContext)
        {
            base.AfterHide(bindingContext);

            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, FFImageLoading.Cache.CacheType.Memory);
            // Evicts before clearing the source on the next line, because afterwards the cache key
            // would be null.
            ImageService.Instance.InvalidateCacheEntryAsync(backgroundImage.Source?.ToString(), FFImageLoading.Cache.CacheType.Memory);
            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        private async void OnAlreadyHaveAccountClicked(object sender, EventArgs e)
        {
            await PopupManager.PushModalAsync(new SecureAccountPopup(false), true);
        }

        private void cachedImage_Success(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            // The requested size is set on the main thread because it changes layout.
            Device.InvokeOnMainThreadAsync(() =>
            {
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight;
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
            // Centers the image vertically in ImageHolder, e.g. holder height 600 and image
            // request 400 give TranslationY 100.
            cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            // Children are laid out at the fixed design width and then scaled. MainHolder scales
            // horizontally, while ContentHolder and BottomView scale vertically.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }

        private void BackgroundImage_OnSuccess(object sender, CachedImageEvents.SuccessEventArgs e)
        {
        }
    }
}
