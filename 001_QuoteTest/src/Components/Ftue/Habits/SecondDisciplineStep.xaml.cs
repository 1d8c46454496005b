/*
 * A carousel step that shows a foreground image, a themed background and two text labels.
 * PreloadImages fills these in, and AfterHide undoes it: it clears and hides both images, evicts
 * them from the memory cache and requests garbage collection. When the foreground image loads, it
 * is sized to its original pixel dimensions and re-centred vertically whenever ImageHolder's width
 * or height changes. Layout uses a fixed design width, which is then scaled to the real width.
 */
using System;
using System.ComponentModel;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using static FFImageLoading.Forms.CachedImageEvents;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Labels;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class SecondDisciplineStep : BaseCarouselStep
   {
      public SecondDisciplineStep()
      {
         InitializeComponent();
      }

      public string ImageSource { get; set; }
      protected override View BtnNextView => BottomView;

      void BtnNext_Clicked(object sender, EventArgs e)
      {
         Next();
      }

      public override void PreloadImages(int stepIndex)
      {
         base.PreloadImages(stepIndex);

         // ImageSource should be set before this call, because AfterHide uses the same string as
         // the cache key to evict.
         cachedImage.Source = ImageSource;
         backgroundImage.SetDynamicResource(CachedImage.SourceProperty, "FtueHabitBg1");

         TitleLabel.Text = "Become Tougher\nby building Discipline";
         BottomLabel.FormattedText = LabelUtils.GetFormattedString("Build Discipline\n**by building Habits**",
            BottomLabel);
      }

      public override void AfterHide(object bindingContext)
      {
         base.AfterHide(bindingContext);

         cachedImage.Source = null;
         cachedImage.IsVisible = false;

         ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, CacheType.Memory);
         // This reads the background's source as its cache key, so it must run before that source
         // is cleared below.
         ImageService.Instance.InvalidateCacheEntryAsync(backgroundImage.Source?.ToString(), CacheType.Memory);

         backgroundImage.Source = null;
         backgroundImage.IsVisible = false;

         GarbageCollectorsUtil.CleanAllOnMainThread();
      }

      async void OnAlreadyHaveAccountClicked(object sender, EventArgs e)
      {
         await PopupManager.PushModalAsync(new SecureAccountPopup(false), true);
      }

      void cachedImage_Success(object sender, SuccessEventArgs e)
      {
         // Size requests are applied on the main thread because they change layout.
         Device.InvokeOnMainThreadAsync(() =>
         {
            cachedImage.WidthRequest = e.ImageInformation.OriginalWidth;
            cachedImage.HeightRequest = e.ImageInformation.OriginalHeight;
         });
      }

      void ImageHolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (HeightProperty.PropertyName.Equals(e.PropertyName))
         {
            UpdateImageTranslation();
         }
         else if (WidthProperty.PropertyName.Equals(e.PropertyName))
         {
            UpdateImageTranslation();
         }
      }

      void UpdateImageTranslation()
      {
         // This centres the image vertically. For example, a holder 600 high and an image request
         // of 400 give a TranslationY of 100.
         cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2.0;
      }

      protected override void LayoutChildren(double x, double y, double width, double height)
      {
         var scale = ViewUtility.CalculateScaleForWidth(width);
         // Children are laid out at the design width, not the actual width. The scale then
         // stretches MainHolder horizontally, and ContentHolder and BottomView vertically.
         base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

         MainHolder.ScaleX = scale;
         ContentHolder.ScaleY = scale;
         BottomView.ScaleY = scale;
      }

      void BackgroundImage_OnSuccess(object sender, SuccessEventArgs e)
      {
      }
   }
}
