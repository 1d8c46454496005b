/*
 * Runs one step of a carousel-based first-run flow that shows a foreground image over a background
 * image and moves on when its button is pressed. PreloadImages loads both images before the step
 * is shown, and AfterHide undoes that work once the step is hidden: it drops both images from the
 * memory cache, clears and hides their views, then requests garbage collection on the main thread.
 * Layout is done at a fixed design width and then scaled to the real width.
 */
using System;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartWithWhyStep : BaseCarouselStep
    {
     public string ImageSource { get; set; }
     public string BackgroundImageSource { get; set; }

        public StartWithWhyStep()
        {
            InitializeComponent();
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);
        
            // BackgroundImageSource is used as a resource key here, so the background shows
            // whatever resource that key resolves to, not the string itself.
            BackgroundImage.SetDynamicResource(CachedImage.SourceProperty, BackgroundImageSource);

            CachedImage.Source = ImageSource;
      
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);

            // Children are placed at the design width rather than the real one, and the scale
            // values set below then resize the result to fit.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }
        
        protected override View BtnNextView => BtnNext;
        
        public override void AfterHide(object bindingContext)
        {
            base.AfterHide(bindingContext);
            
            // The cache key is read from the current source before the next line clears it, so
            // these two steps must stay in this order.
            ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImage.Source?.ToString(), CacheType.Memory);
            BackgroundImage.Source = null;
            BackgroundImage.IsVisible = false;
            
            
            CachedImage.Source = null;
            CachedImage.IsVisible = false;
     
            ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, CacheType.Memory);
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }
        
        private void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to either the height or the width of the holder leads to the same update.
            if (HeightProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
                return;
            }

            if (WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
        }

        private void cachedImage_Success(object sender, CachedImageEvents.SuccessEventArgs e) {}

        private void UpdateImageTranslation()
        {
        }

        private void BtnNext_OnClicked(object sender, EventArgs e)
        {
            Next();
        }

        private void BackgroundImage_OnSuccess(object sender, CachedImageEvents.SuccessEventArgs e)
        {
        }
    }
}
