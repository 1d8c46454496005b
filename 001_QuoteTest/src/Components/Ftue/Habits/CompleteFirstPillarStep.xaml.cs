/*
 * A carousel step that lays its children out at a fixed design width and scales them to the real
 * width. It loads its background image through a resource key when prepared, and releases the
 * image after being hidden. About 300 ms after being shown, it completes the pillars view.
 */
using System;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CompleteFirstPillarStep : BaseCarouselStep
	{
		public string BackgroundImageSource { get; set; }

		public CompleteFirstPillarStep()
		{
			InitializeComponent();
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// The ratio comes from the real width, but children are laid out at MadeForWidth so
			// the layout matches the design. The scales below then fit it to the screen.
			var scaleRatio = ViewUtility.CalculateScaleForWidth(width);
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

			MainHolder.ScaleX = scaleRatio;
			ContentHolder.ScaleY = scaleRatio;
			BottomView.ScaleY = scaleRatio;
		}

		public override void Prepare(object context, int stepIndex)
		{
			base.Prepare(context, stepIndex);
			
			// BackgroundImageSource is a resource key, not an image path, so the image follows
			// later changes to that resource.
			BackgroundImage.SetDynamicResource(FFImageLoading.Forms.CachedImage.SourceProperty, BackgroundImageSource);
		}

		public override void AfterHide(object bindingContext)
		{
			base.AfterHide(bindingContext);
			
			// Clearing the source and hiding the image lets its memory be collected by the
			// clean-up call below.
			BackgroundImage.Source = null;
			BackgroundImage.IsVisible = false;
			
			FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImage.Source?.ToString(), FFImageLoading.Cache.CacheType.Memory);
			
			GarbageCollectorsUtil.CleanAllOnMainThread();
		}

		public override void Show(object bindingContext)
		{
			base.Show(bindingContext);

			// The completion runs on the main thread after a 300 ms delay.
			TaskUtil.InvokeOnMainThread( () =>
			{ 
				EffectivePillars.Complete(true);
				
			}, 300);
		}

		protected override View BtnNextView => BtnNext;

		void BtnNext_OnClicked(object sender, EventArgs e)
		{
			Next();
		}

		private void BackgroundImage_OnSuccess(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
		{
			
		}
	}
}
