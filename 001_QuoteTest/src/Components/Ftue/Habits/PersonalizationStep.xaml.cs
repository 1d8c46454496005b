using System.Threading.Tasks;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalizationStep : global::QuoteTest.Components.Utilities.NonScrollableCarousel.BaseCarouselStep
    {
        public PersonalizationStep()
        {
            this.InitializeComponent();
        }

        protected override Xamarin.Forms.View BtnNextView => null;

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var sizeRatio = ViewUtility.CalculateScaleForWidth(width);

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.Scale = sizeRatio;
        }

        public override void Show(object bindingContext)
        {
            base.Show(bindingContext);

            AnimationView.Loop = true;
            AnimationView.HardwareAcceleration = true;

            if (Device.RuntimePlatform == Device.Android)
            {
                AnimationView.ImageAssetsFolder = "ftue";
                AnimationView.Animation = "ftue_animation.json";
            }
            else
            {
                AnimationView.Animation = "ftue_animation/ftue_animation.json";
            }

            AnimationView.Play();
            AnimationView.Opacity = 0;
            AnimationView.FadeTo(1);
            StartProgressAnimation();
            
            if (bindingContext is FtueData data)
            {
                data.PrinciplePackMsgs = AppMechanics.Instance.tutorialSettings.PrinciplePackMsgs;
            }
        }

        async void StartProgressAnimation()
        {
            await ProgressBar.AnimateProgress(0.30f);
            await Task.Delay(100);
            ProgressBar.AnimationDuration = 1000;
            await ProgressBar.AnimateProgress(0.50f);
            await Task.Delay(100);
            ProgressBar.AnimationDuration = 2000;
            await ProgressBar.AnimateProgress(1f);

            Next();
        }
    }
}
