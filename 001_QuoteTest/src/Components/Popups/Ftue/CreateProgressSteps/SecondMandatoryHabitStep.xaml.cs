/*
 * Shows a tutorial carousel step that previews the tutorial's progress principle with its habit
 * added, then reveals a Next button. Prepare sets the image, binds a principle wrapper built from
 * the tutorial settings to the renderer, and starts the button animation. AfterHide releases the
 * image from the memory cache, runs garbage collection and, for an FtueData context, stores the
 * tutorial principle and habit message. LayoutChildren lays children out at a fixed design width
 * and scales the holders to the real width.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Ftue;
using QuoteTest.Components.Habits;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups.Ftue.CreateProgressSteps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondMandatoryHabitStep : BaseCarouselStep
    {
        public string ImageSource { get; set; }

        public SecondMandatoryHabitStep()
        {
            InitializeComponent();
            
            // Hidden here and again in Prepare, after the renderer's binding context is replaced.
            PrincipleHomeScreenRenderer.AddHabitHolder.IsVisible = false;
        }

        protected override View BtnNextView => BtnNext;

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);

            cachedImage.Source = ImageSource;
        }

        public override void Prepare(object context, int stepIndex)
        {
            PreloadImages(stepIndex);

            // AddHabit receives the DeepClone result, not the habit object held by the tutorial
            // settings.
            var habit = AppMechanics.Instance.tutorialSettings.progressHabit.DeepClone();
            var principle = PrincipleWrapper.GetWrapper(AppMechanics.Instance.tutorialSettings.progressPrinciple);
            principle.AddHabit(habit);
            
            PrincipleHomeScreenRenderer.BindingContext = new PrinciplesForDayInfo
            {
                Principle = principle,
                Date = TimeUtil.GetTodayMidnight()
            };
            PrincipleHomeScreenRenderer.AddHabitHolder.IsVisible = false;
            // This call is not awaited, so Prepare returns at once while the button stays hidden
            // and disabled.
            StartAnimation();
        }

        private async Task StartAnimation()
        {
            // The button starts invisible and disabled, so Next cannot fire during the one-second
            // delay. It is enabled before its 400 ms fade-in finishes.
            BtnNext.Opacity = 0;
            BtnNext.IsEnabled = false;

            await Task.Delay(1000);

            BtnNext.IsEnabled = true;
            BtnNext.FadeTo(1, 400);
        }

        public override void AfterHide(object bindingContext)
        {
            base.AfterHide(bindingContext);
            
            // The source is cleared and the memory cache entry for ImageSource is evicted.
            // PreloadImages sets the image again on the next Prepare.
            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(ImageSource,
                FFImageLoading.Cache.CacheType.Memory);            
            
            GarbageCollectorsUtil.CleanAllOnMainThread();
            
            // Only an FtueData context receives the tutorial principle and the habit converted by
            // ToMsg. Any other context is left unchanged.
            if (bindingContext is FtueData ftueData)
            {
                ftueData.Principle = AppMechanics.Instance.tutorialSettings.progressPrinciple;
                ftueData.HabitMsg = AppMechanics.Instance.tutorialSettings.progressHabit.ToMsg();
            }
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at ViewUtility.MadeForWidth, and the holders are then scaled
            // by the factor computed for the actual width.
            double parentVerticalNonScaledSpace =  ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = parentVerticalNonScaledSpace;
            ContentHolder.ScaleY = parentVerticalNonScaledSpace;
            BottomView.ScaleY = parentVerticalNonScaledSpace;
        }

    }
}
