/*
 * Shows one first-run habit carousel step with an introduction sentence, a foreground image and a
 * background image. Prepare fills the text, PreloadImages assigns both image sources, and
 * AfterHide clears them, invalidates their cache entries and runs a cleanup. Layout happens at a
 * fixed design width and is then scaled.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities.Labels;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelfAwarenessIntroductionStep : BaseCarouselStep
    {
        public string ImageSource { get; set; }
        /// <summary>
        /// This is a resource key, not a file path, because PreloadImages binds it with
        /// SetDynamicResource.
        /// </summary>
        public string BackgroundImageSource { get; set; } = "FtueHabitBg2";

        public SelfAwarenessIntroductionStep()
		{
			InitializeComponent ();
		}
		
        protected override View BtnNextView => BtnNext;

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);
            // The sentence and the label are passed to LabelUtils.GetFormattedString, and its
            // result replaces the label's FormattedText.
            IntroductionText.FormattedText = LabelUtils.GetFormattedString("The most important thing about a habit is **the reason** why you need that habit", IntroductionText);
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);

            cachedImage.Source = ImageSource;
            backgroundImage.SetDynamicResource(CachedImage.SourceProperty, BackgroundImageSource);
        }

        public override void AfterHide(object ftueData)
        {
            base.AfterHide(ftueData);

            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, CacheType.All, false);
            // The background's cache key is read from its current Source, so this must run before
            // Source is set to null below.
            ImageService.Instance.InvalidateCacheEntryAsync(backgroundImage.Source.ToString(), CacheType.All, false);
            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;

            GarbageCollectorsUtil.CleanAllOnMainThread();
        }


        private void cachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                // The image is sized to 65% of its original pixels, so a 400x200 image gets
                // 260x130 requests.
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.65;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.65;
            });
        }

        private void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (VisualElement.HeightProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
            else if (VisualElement.WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
        }

        void UpdateImageTranslation()
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            // Children are laid out as if the width were ViewUtility.MadeForWidth. The holders are
            // then scaled by the factor computed from the real width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }
    }
}
