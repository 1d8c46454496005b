/*
 * A carousel step that hides its stacked labels when prepared, then fades them in one after
 * another once shown, and sets a 4000 ms next-button delay before calling the base Prepare. Layout
 * is computed at a fixed design width and then scaled to fit the real width.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Ftue.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveYourValuesStep : BaseCarouselStep
    {
        public LiveYourValuesStep()
        {
            InitializeComponent();
        }

        public override void Prepare(object context, int stepIndex)
        {
            // Resetting every child's opacity to 0 ensures the fade in Show always starts from
            // hidden.
            for (var i = 0; i < MainLabelHolder.Children.Count; i++)
            {
                MainLabelHolder.Children[i].Opacity = 0;
            }
            NextButtonDelayMillis = 4000;
            base.Prepare(context, stepIndex);
        }

        public override void Show(object context)
        {
            base.Show(context);
            // AnimateLabels is not awaited, so Show returns at once while the fades run on.
            AnimateLabels();
        }

        private async Task AnimateLabels()
        {
            await Task.Delay(200);
            for (var i = 0; i < MainLabelHolder.Children.Count; i++)
            {
                // Each fade is awaited in turn, so with three labels the last finishes about 200 +
                // 3 × 800 = 2600 ms after Show.
                await MainLabelHolder.Children[i].FadeTo(1, 800);
            }
        }
        
        protected override View BtnNextView => BtnNext;

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Scale UI when used on different device sizes
            var scale = ViewUtility.CalculateScaleForWidth(width);
            
            // Layout View as usual
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
        
            // Scale stuff
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BtnNext.ScaleY = scale;
        }

        //Actual method called when button is clicked
        void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }
    }
}
