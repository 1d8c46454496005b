/*
 * A carousel step that shows a foreground and a background image above a Next button.
 * PreloadImages assigns both image sources, and AfterHide clears them, hides both views, drops
 * their cache entries and runs a collection; only PreloadImages sets the sources again. When the
 * foreground image loads, it is sized to 65% of its original pixels, and it is shifted down inside
 * ImageHolder whenever the holder's height or width changes. Layout happens at a fixed design
 * width and is then scaled to the real width.
 */
using System;
using System.ComponentModel;
using QuoteTest.Components.Habits;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelfAwarenessCallToActionStep : BaseCarouselStep
    {
	    public string ImageSource { get; set; }
        /// <summary>
        /// This is a resource key, not a file path, because PreloadImages binds it with
        /// SetDynamicResource.
        /// </summary>
        public string BackgroundImageSource { get; set; } = "FtueHabitBg2";
	    
	    public SelfAwarenessCallToActionStep ()
	    {
		    InitializeComponent ();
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
            backgroundImage.SetDynamicResource(FFImageLoading.Forms.CachedImage.SourceProperty, BackgroundImageSource);
        }

        public override void AfterHide(object ftueData)
        {
            base.AfterHide(ftueData);

            // Clean Image
            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            // The background's cache key is read from its current Source, so this must run before
            // Source is set to null. The task is not awaited.
            FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(backgroundImage.Source?.ToString(),
                FFImageLoading.Cache.CacheType.All);
            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;
            FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, FFImageLoading.Cache.CacheType.All);
		    GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        private void cachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
	        Device.InvokeOnMainThreadAsync(() =>
            {
                // For example, a 400x300 original gives a request of 260x195.
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.65;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.65;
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
		    // This centres the image vertically by its requested height. For example, a holder 500
		    // high with a request of 195 gives 152.5.
		    cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2;
	    }

	    protected override void LayoutChildren(double x, double y, double width, double height)
		    {
			    double scale = ViewUtility.CalculateScaleForWidth(width);
			    // Children are laid out at ViewUtility.MadeForWidth whatever the real width is,
			    // and the scales below stretch the result to fit.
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
