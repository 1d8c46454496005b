/*
 * A carousel step that shows optional top and bottom text with an image and a next button. Text
 * setters reveal their label and fill it. PreloadImages starts loading the image and AfterHide
 * releases it. When the image loads, it is sized to 75% of its original size and moved vertically
 * by half the height left in ImageHolder. Layout runs at a fixed design width and is then scaled
 * to the real width.
 */
#pragma warning disable 1591

namespace QuoteTest.Components.Ftue.Steps {
    using System;

    using System.ComponentModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.CodeDom.Compiler;
    
    
    public partial class TextPreviewStep : global::QuoteTest.Components.Utilities.NonScrollableCarousel.BaseCarouselStep {

        /// <summary>
        /// Write-only. Setting it makes the label visible, and LabelUtils builds the formatted text
        /// using the label itself. Nothing in this class hides the label again.
        /// </summary>
        public string TopText
        {
            set
            {
                TopLabel.IsVisible = true;
                TopLabel.FormattedText = Utilities.Labels.LabelUtils.GetFormattedString(value, TopLabel);
            }
        }

        public FormattedString TopTextFormatted
        {
            get => TopLabel.FormattedText;
            set
            {
                TopLabel.IsVisible = true;
                TopLabel.FormattedText = value;
            }
        }

        public double TopLabelFontSize
        {
            get => TopLabel.FontSize;
            set => TopLabel.FontSize = value;
        }

        public Thickness TopLabelMargin
        {
            get => TopLabel.Margin;
            set => TopLabel.Margin = value;
        }

        public string BottomText
        {
            set
            {
                BottomLabel.IsVisible = true;
                BottomLabel.FormattedText = Utilities.Labels.LabelUtils.GetFormattedString(value, BottomLabel);
            }
        }

        public FormattedString BottomTextFormatted
        {
            get => BottomLabel.FormattedText;
            set
            {
                BottomLabel.IsVisible = true;
                BottomLabel.FormattedText = value;
            }
        }

        public Thickness BottomLabelMargin
        {
            get => BottomLabel.Margin;
            set => BottomLabel.Margin = value;
        }

        public LayoutOptions BottomLabelHorizontalLayoutOptions
        {
             get => BottomLabel.HorizontalOptions;
             set => BottomLabel.HorizontalOptions = value;
        }

        public double BottomTextFontSize
        {
            get => BottomLabel.FontSize;
            set => BottomLabel.FontSize = value;
        }

        /// <summary>
        /// Stored only. It is read in PreloadImages and AfterHide, so changing it after a preload
        /// has no effect until the next PreloadImages. AfterHide invalidates whatever value it
        /// holds at that time.
        /// </summary>
        public string ImageSource
        {
            get; set;
        }

        public string NextButtonText
        {
            get => BtnNext.Text;
            set => BtnNext.Text = value;
        }

        protected override View BtnNextView { get { return this.BtnNext; } }

        public TextPreviewStep() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Advances the carousel through the base class's Next.
        /// </summary>
        void RButton_Clicked(object sender, System.EventArgs e)
        {
            Next();
        }

        /// <summary>
        /// The source is set here rather than in the constructor, so loading waits until the
        /// carousel preloads this step.
        /// </summary>
        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);
            cachedImage.IsVisible = true;
            cachedImage.Source = ImageSource;
        }

        /// <summary>
        /// Clears the image and its memory-cache entry for ImageSource, then asks for a garbage
        /// collection on the main thread.
        /// </summary>
        public override void AfterHide(object context)
        {
            base.AfterHide(context);
            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, FFImageLoading.Cache.CacheType.Memory, false);
            Scripts.Utilities.GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        /// <summary>
        /// The size changes are posted to the main thread. For example, an 800x600 image gets a
        /// requested size of 600x450.
        /// </summary>
        void cachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                this.cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.75;
                this.cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.75;
                UpdateImageTranslation();
            });
        }

        /// <summary>
        /// A change to either the holder's height or its width recomputes the vertical offset.
        /// </summary>
        private void ImageHolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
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

        private void UpdateImageTranslation()
        {
            // For example, a holder height of 500 with a requested height of 450 gives a
            // TranslationY of 25. An image taller than the holder gets a negative offset.
            cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2;
        }

        
        /// <summary>
        /// Children are laid out at MadeForWidth whatever the real width. MainHolder is then scaled
        /// horizontally, and ContentHolder and BtnNext vertically, by the same factor.
        /// </summary>
        protected  override void LayoutChildren(double x, double y, double width, double height) {
            double scale = Scripts.Utilities.ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, Scripts.Utilities.ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BtnNext.ScaleY = scale;
        }
    }
}
#pragma warning restore 1591
