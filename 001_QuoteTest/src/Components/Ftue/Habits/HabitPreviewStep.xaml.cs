/*
 * A first-time-flow carousel step that previews a chosen habit. Prepare fills the name and
 * description from the flow context, and PreloadImages loads the foreground and background images.
 * When the foreground image decodes, it is sized from its pixel dimensions. AfterHide clears both
 * images, evicts them from the FFImageLoading memory cache and runs a garbage-collection helper.
 * Children are laid out at a fixed design width and then scaled, and both the Next button and the
 * popup callback advance with Next.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Ftue;
using QuoteTest.Components.Ftue.Habits.Popups;
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitPreviewStep : BaseCarouselStep
    {
        public string ImageSource { get; set; }
        /// <summary>
        /// This default background is used unless the caller assigns another name before
        /// PreloadImages runs.
        /// </summary>
        public string BackgroundImageSource { get; set; } = "habit_bg_1.png";

        public HabitPreviewStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the XAML button to the base class as this step's next control.
        /// </summary>
        protected override View BtnNextView
        {
            get
            {
                return this.BtnNext;
            }
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);

            // The sources are assigned here rather than in the constructor, so the images load
            // only when the carousel asks to preload this step.
            this.cachedImage.Source = this.ImageSource;
            this.backgroundImage.Source = this.BackgroundImageSource;
        }

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);

            // A null context or one that is not FtueData leaves the labels unchanged.
            FtueData ftueData = context as FtueData;
            if (ftueData != null)
            {
                this.HabitName.Text = ftueData.JourneyChoiceData.Habit.Name;
                this.SpanText.Text = ftueData.JourneyChoiceData.HabitDescription;
            }
        }

        public override void AfterHide(object context)
        {
            base.AfterHide(context);

            this.cachedImage.Source = null; this.cachedImage.IsVisible = false;
            this.backgroundImage.Source = null; this.backgroundImage.IsVisible = false;

            var imageService = FFImageLoading.ImageService.Instance;
            // Keyed by the same strings assigned as Source; the returned tasks are not awaited.
            imageService.InvalidateCacheEntryAsync(this.ImageSource, FFImageLoading.Cache.CacheType.Memory);
            imageService.InvalidateCacheEntryAsync(this.BackgroundImageSource, FFImageLoading.Cache.CacheType.Memory);

            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        private void cachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            Device.InvokeOnMainThreadAsync(() => {
                // Requests 65% of the decoded size, set on the main thread: a 400x600 image
                // becomes 260x390.
                this.cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.65;
                this.cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.65;
            });
        }

        private void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (VisualElement.HeightProperty.PropertyName.Equals(e.PropertyName))
            {
                this.UpdateImageTranslation();
            }
            else if (VisualElement.WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                this.UpdateImageTranslation();
            }
        }

        void UpdateImageTranslation()
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Layout always uses MadeForWidth. MainHolder is then scaled horizontally only, while
            // ContentHolder and BottomView are scaled vertically only.
            var scale = ViewUtility.CalculateScaleForWidth(width);

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            this.MainHolder.ScaleX = scale;
            this.ContentHolder.ScaleY = scale;
            this.BottomView.ScaleY = scale;
        }

        void BtnNext_Clicked(object sender, EventArgs e)
        {
            this.Next();
        }

        async void OnWhyAmIDoingThisClicked(object sender, EventArgs e)
        {
            // Next is passed as a callback, so the step advances only when the popup invokes it.
            await WhyAmIDoingThisPopup.Show(() =>
            {
                this.Next();
            });
        }
    }
}
