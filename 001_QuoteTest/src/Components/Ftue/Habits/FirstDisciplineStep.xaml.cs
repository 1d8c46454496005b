/*
 * Runs one carousel step of a first-run flow: a scaled foreground image over a themed background,
 * with a formatted caption. PreloadImages assigns the images and caption, and AfterHide clears the
 * sources, evicts them from the memory cache and triggers collection, so the two run as a pair.
 * Children are laid out at a fixed design width and then scaled, and the foreground image is
 * re-centred whenever its holder resizes.
 */
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities.Labels;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using System;
using System.ComponentModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstDisciplineStep : BaseCarouselStep
    {
        public FirstDisciplineStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set this before PreloadImages; AfterHide also uses it as the memory-cache key to evict.
        /// </summary>
        public string ImageSource { get; set; }

        protected override View BtnNextView => BottomView;

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);

            cachedImage.Source = ImageSource;
            // The background follows the resource bound to this key rather than a fixed source.
            backgroundImage.SetDynamicResource(CachedImage.SourceProperty, "FtueHabitBg1");

            BottomLabel.FormattedText = LabelUtils.GetFormattedString("**You lack toughness** to control your actions.", BottomLabel);
        }

        public override void AfterHide(object bindingContext)
        {
            base.AfterHide(bindingContext);

            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, FFImageLoading.Cache.CacheType.Memory);

            // The source is read before it is nulled, because clearing it first would lose the
            // cache key.
            var source = backgroundImage.Source;
            FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(source?.ToString(), FFImageLoading.Cache.CacheType.Memory);
            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;

            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        private void cachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            Device.InvokeOnMainThreadAsync(() => {
                // The image is shown at three quarters of its decoded size; a 400×200 image is
                // requested at 300×150.
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.75;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.75;
            });
        }

        private void ImageHolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to either dimension re-centres the image; the return avoids a second check.
            if (VisualElement.HeightProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
                return;
            }

            if (VisualElement.WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
        }

        private void UpdateImageTranslation()
        {
            // With a holder 500 high and an image requested at 300, the image is shifted down by
            // 100.
            cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            // Children get the design width whatever the real width is; the holders are then
            // scaled to fit.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }

        private void BackgroundImage_OnSuccess(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
        }
    }
}
