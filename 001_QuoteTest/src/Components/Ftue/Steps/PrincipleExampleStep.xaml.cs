/*
 * Makes a carousel step whose next button needs two presses: the first slides and fades in
 * PrincipleHolder from the right, and a later one advances the carousel. It also sizes the author
 * image to its loaded size and fits the layout to the screen width.
 */
using FFImageLoading.Args;
using QuoteTest.Scripts.Utilities;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrincipleExampleStep : Utilities.NonScrollableCarousel.BaseCarouselStep
	{
		public PrincipleExampleStep()
		{
			InitializeComponent ();
		}

        protected override View BtnNextView => BtnNext;
        bool shownPrinciple = false;
        bool animating = false;
        private async void BtnNext_Clicked(object sender, System.EventArgs e)
        {
            // On the first press, the animating flag ignores repeat taps during the 400 ms
            // animation; once it ends, presses call Next.
            if(!shownPrinciple)
            {
                if (animating) return;
                animating = true;

                // Starting one step width to the right makes TranslateTo(0, 0) slide the holder in
                // from off-screen.
                PrincipleHolder.TranslationX = this.Width;

                Task a = PrincipleHolder.FadeTo(1, 400);
                Task b = PrincipleHolder.TranslateTo(0, 0, 400);

                await Task.WhenAll(new Task[] { a, b });

                shownPrinciple = true;
            }else
            {
                Next();
            }
        }

        private void CachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            // The image sizes are set on the main thread.
            Device.InvokeOnMainThreadAsync(() => {
                AuthorImage.WidthRequest = e.ImageInformation.OriginalWidth;
                AuthorImage.HeightRequest = e.ImageInformation.OriginalHeight;
            });
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            // Lays out children at the fixed width MadeForWidth, then scales them to fit the real
            // width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;

            ContentHolder.ScaleY = scale;
            BtnNext.ScaleY = scale;
        }
    }
}
