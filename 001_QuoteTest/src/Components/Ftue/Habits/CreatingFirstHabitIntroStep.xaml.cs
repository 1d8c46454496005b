/*
 * Shows one step of a first-run carousel with a foreground and a background image, lays it out at
 * a fixed design width, and advances the carousel when its Next button is tapped. PreloadImages
 * assigns both images, and AfterHide releases them by clearing sources, hiding the views, evicting
 * their memory-cache entries and running garbage collection.
 */
using System;
using FFImageLoading;
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatingFirstHabitIntroStep : BaseCarouselStep
    {
        public string ImageSource { get; set; }
        /// <summary>
        /// Holds a resource key rather than an image path, because PreloadImages binds it through
        /// SetDynamicResource.
        /// </summary>
        public string BackgroundImageSource { get; set; }

        public CreatingFirstHabitIntroStep()
        {
            InitializeComponent();
        }

        public override void PreloadImages (int stepIndex)
        {
            base.PreloadImages (stepIndex);
            // The background follows whatever value the resource dictionary holds under this key.
            BackgroundImage.SetDynamicResource (CachedImage.SourceProperty, BackgroundImageSource);
            CachedImage.Source = ImageSource;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {             
            double scale = ViewUtility.CalculateScaleForWidth(width);
            // Children are laid out at the design width, not the real width, and the holders are
            // then scaled by the factor computed from the real width.
            base.LayoutChildren (x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }

        /// <summary>
        /// Gives the base carousel step access to this step's Next button.
        /// </summary>
        protected override View BtnNextView => BtnNext;

        public override void AfterHide(object bindingContext)
        {
            //Usually, AfterHide would be implemented within its Carousel counterpart, but the reason why it's implemented
            //in here is to modify the view of this step before being executed, in this way fixing an issue with Android memory not being
            //liberated correctly after transitioning to the next Carousel step.

            base.AfterHide (bindingContext);

            CachedImage.Source = null;
            CachedImage.IsVisible = false;
            // The background cache key is read from its current Source, so this must run before
            // the Source is nulled below. These invalidation calls are not awaited.
            ImageService.Instance.InvalidateCacheEntryAsync (BackgroundImage.Source.ToString (), FFImageLoading.Cache.CacheType.Memory);
            ImageService.Instance.InvalidateCacheEntryAsync (ImageSource, FFImageLoading.Cache.CacheType.Memory);

            BackgroundImage.Source = null;
            BackgroundImage.IsVisible = false;
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        private void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only height and width changes trigger a translation update; other property changes
            // are ignored.
            if (HeightProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
            else if (WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }    
        }

        private void cachedImage_Success(object sender, CachedImageEvents.SuccessEventArgs e)
        {

        }

        private void UpdateImageTranslation()
        {
        }

        private void BtnNext_OnClicked(object sender, EventArgs e)
        {
            Next();
        }
    }
}
