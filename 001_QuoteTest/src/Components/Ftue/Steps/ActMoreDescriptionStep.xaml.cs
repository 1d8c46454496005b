/*
 * A first-run carousel step whose button advances the carousel; its children are laid out at a
 * fixed design width, then scaled to the real width.
 */
using QuoteTest.Scripts.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActMoreDescriptionStep : Utilities.NonScrollableCarousel.BaseCarouselStep
    {
        public ActMoreDescriptionStep()
        {
            InitializeComponent();
        }

        protected override View BtnNextView => BtnNext;

		private void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            // Layout uses the design width, not the given width, so the scaling below adjusts it
            // to the actual width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            // Only the main holder scales horizontally; content and button get the same factor
            // vertically.
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BtnNext.ScaleY = scale;
        }
    }
}
