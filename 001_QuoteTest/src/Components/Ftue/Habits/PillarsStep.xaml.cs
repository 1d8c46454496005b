/*
 * A carousel step that shows a background image and fades in the children of PillarsHolder one
 * after another. Prepare hides every pillar, Show starts the fade sequence, and AfterHide releases
 * the background image and runs garbage collection. Layout happens at a fixed design width and is
 * then scaled.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class PillarsStep : BaseCarouselStep
   {
      public string BackgroundImageSource { get; set; }
      
      public PillarsStep()
      {
         InitializeComponent();
      }

      public override void PreloadImages(int stepIndex)
      {
         base.PreloadImages(stepIndex);
         // The source is bound as a dynamic resource keyed by BackgroundImageSource, so the image
         // comes from the resource dictionaries.
         BackgroundImage.SetDynamicResource(CachedImage.SourceProperty, BackgroundImageSource);
      }

      public override void Prepare(object context, int stepIndex)
      {
         base.Prepare(context, stepIndex);
         foreach (var pillar in PillarsHolder.Children)
         {
            // Resetting opacity means every showing starts with hidden pillars, even after an
            // earlier fade-in.
            pillar.Opacity = 0f;
         }
      }

      public override void Show(object bindingContext)
      {
         base.Show(bindingContext);
         // Not awaited, so Show returns while the fades run on.
         AnimateSteps();
      }

      private async Task AnimateSteps()
      {
         await Task.Delay(300);
         foreach (var pillar in PillarsHolder.Children)
         {
            // Each pillar finishes its 400 ms fade before the 150 ms gap; three children take 300
            // + 3 × 550 = 1950 ms.
            await pillar.FadeTo(1f, 400);
            await Task.Delay(150);
         }
      }
      
      public override void AfterHide(object bindingContext)
      {
         base.AfterHide(bindingContext);
         ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImage.Source?.ToString(), CacheType.Memory);
         BackgroundImage.Source = null;
         BackgroundImage.IsVisible = false;

         GarbageCollectorsUtil.CleanAllOnMainThread();
      }
      
      protected override void LayoutChildren(double x, double y, double width, double height)
      {
         var scale = ViewUtility.CalculateScaleForWidth(width);
         // Children are laid out at the design width, then the holders are scaled to fit the real
         // width.
         base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
         MainHolder.ScaleX = scale;
         ContentHolder.ScaleY = scale;
         BottomView.ScaleY = scale;
      }

      private void BtnNext_OnClicked(object sender, EventArgs e)
      {
         Next();
      }

      protected override View BtnNextView => BtnNext;
   }
}
