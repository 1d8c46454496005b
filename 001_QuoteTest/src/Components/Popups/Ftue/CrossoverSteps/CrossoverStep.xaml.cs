/*
 * A carousel step that lays out its children at a fixed design width, then rescales its holders by
 * a ratio derived from the real width. Its Next button calls the base step's Next.
 */
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Ftue.CrossoverSteps
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrossoverStep : BaseCarouselStep
    {
        public CrossoverStep()
        {
            InitializeComponent();
        }

        protected override View BtnNextView => BtnNext;

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scaleRatio = ViewUtility.CalculateScaleForWidth(width);

            // Children are laid out at ViewUtility.MadeForWidth instead of the real width. The
            // ratio computed above from the real width then scales MainHolder horizontally and
            // ContentHolder and BottomView vertically.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.ScaleX = scaleRatio;
            ContentHolder.ScaleY = scaleRatio;
            BottomView.ScaleY = scaleRatio;
        }

        private void BtnNext_OnClicked(object sender, EventArgs e)
        {
            Next();
        }

        private void ImageHolder_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            // Only Height or Width changes call UpdateImageTranslation; any other property change
            // is ignored.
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
        }
    }
}
