/*
 * Shows a congratulation carousel step with a foreground and a background image. PreloadImages
 * assigns the image sources, Prepare copies Message into the title, and AfterHide clears and hides
 * both images, evicts their paths from the FFImageLoading memory cache and then calls
 * GarbageCollectorsUtil.CleanAllOnMainThread. Once the foreground image loads, it is sized at 75%
 * of its original size. Whenever ImageHolder changes width or height, the image is shifted down to
 * sit in the middle of the holder. Layout runs at a fixed design width and is then scaled.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using FFImageLoading.Forms;
using System.ComponentModel;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CongratzFirstHabitCompleteStep : BaseCarouselStep
    {
        public string ImageSource { get; set; }
        public string BackgroundImageSource { get; set; } = "habit_bg_1.png";

        public string Message { get; set; }

        public string BtnNextText
        {
            get => BtnNext.Text;
            set => BtnNext.Text = value;
        }

        public bool BodyLabelVisible
        {
            get => BodyLabel.IsVisible;
            set => BodyLabel.IsVisible = value;
        }

        public CongratzFirstHabitCompleteStep()
        {
            InitializeComponent();
        }

        protected override View BtnNextView => BtnNext;

        void BtnNext_Clicked(object sender, EventArgs e) => Next();

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);
            cachedImage.Source = ImageSource;
            cachedImage.IsVisible = true;
            backgroundImage.Source = BackgroundImageSource;
            backgroundImage.IsVisible = true;
        }

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);

            Title.Text = Message;
        }

        public override void AfterHide(object ftueData)
        {
            base.AfterHide(ftueData);

            // Both views drop their sources before the matching cache entries are evicted, so
            // neither bitmap stays referenced by the hidden step.
            cachedImage.Source = null;
            cachedImage.IsVisible = false;

            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;

            FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, FFImageLoading.Cache.CacheType.Memory);
            FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImageSource, FFImageLoading.Cache.CacheType.Memory);
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        void cachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e) {
            Device.InvokeOnMainThreadAsync(() =>
            {
                // For example, a 400x600 image gets a requested size of 300x450.
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.75;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.75;
            });
        }

        private void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Both width and height changes lead to the same recomputation.
            if (HeightProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
            else if (WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
        }

        void UpdateImageTranslation()
        {
            // This is half the spare vertical space: a holder 800 tall with a 450 image gives 175.
            // Before a load sets HeightRequest, its Xamarin default of -1 gives 400.5.
            cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at ViewUtility.MadeForWidth, and the factor for the real width
            // is then applied as scale.
            double scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }
    }
}
