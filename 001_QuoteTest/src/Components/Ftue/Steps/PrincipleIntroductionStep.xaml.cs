/*
 * Advances a first-run introduction step when its next button is tapped, and lays its children out
 * at a fixed design width before scaling the holders by a factor derived from the real width.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipleIntroductionStep
    {
        public PrincipleIntroductionStep()
        {
            InitializeComponent();
        }

        protected override View BtnNextView => BtnNext;

        void BtnNext_Clicked(object sender, System.EventArgs e)
        {
            Next();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scaleFactor = width.CalculateScaleForWidth();

            // The layout uses the design width instead of the actual width, so the scale factors
            // below adapt that fixed layout to the screen.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.ScaleX = scaleFactor;
            ContentHolder.ScaleY = scaleFactor;
            BtnNext.ScaleY = scaleFactor;
        }
    }
}
