/*
 * Shows a carousel step in which the Habits pillar starts already complete and the Discipline
 * pillar then animates to complete, while the Next button advances the carousel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups.Ftue.CrossoverSteps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondPillarFinished : BaseCarouselStep
    {
        public SecondPillarFinished()
        {
            InitializeComponent();
        }

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);
            
            // Habits completes without animation so it appears finished at once; Discipline's
            // animated completion is scheduled through TaskUtil on the main thread, with 1000 as
            // its second argument.
            HabitsPillar.Complete(animate: false);
            TaskUtil.InvokeOnMainThread(() => DisciplinePillar.Complete(animate: true), 1000);
        }

        private void BtnNext_OnClicked(object sender, System.EventArgs e)
        {
            Next();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            
            // Children are laid out at the fixed MadeForWidth rather than the real width, and the
            // holders below are then scaled by the factor computed from the real width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }

        protected override View BtnNextView => BtnNext;
    }
}
