using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;

namespace QuoteTest.Components.Popups.Animations
{
	/// <summary>
	/// XAML-loaded loading-spinner content view; StartLoadingAnimation/EndLoadingAnimation drive the 360-degree rotation via Xamarin.Forms.Animation.
	/// </summary>
	public partial class LoadingPageAnimation : ContentView
	{
		Animation rotationAnimation;

		// Constructor
		public LoadingPageAnimation()
		{
			InitializeComponent();
		}

		#region Logic
		public void StartLoadingAnimation()
		{
			// Rotate the spinner image 360 degrees; 16 ms per frame over 300 ms, repeated, committed on the Loader image as "LoaderLoop"
			rotationAnimation = new Animation(d => Loader.Rotation = d, 0, 360, Easing.Linear);
			// The repeat callback always returns true, so the 300 ms turn restarts without end
			// until it is aborted by the "LoaderLoop" handle.
			rotationAnimation.Commit(Loader, "LoaderLoop", 16, 300, Easing.Linear, null, () => true);
		}

		public void EndLoadingAnimation()
		{
			// The handle name must match the one used in StartLoadingAnimation, or the abort finds
			// no animation to stop.
			if (rotationAnimation != null)
				Loader.AbortAnimation("LoaderLoop");
		}
		#endregion
	}

	/// <summary>
	/// Popup page animation that plays a scale animation on appearing and a fade animation on disappearing by delegating to the package's ScaleAnimation and FadeAnimation implementations.
	/// </summary>
	public class ScaleOutFadeInAnimation : IPopupAnimation
	{
		// Vars
		public double ScaleIn { get; set; } = 0.8;
		public double ScaleOut { get; set; } = 0.8;

		public Easing EasingIn { get; set; } = Easing.SinOut;
		public Easing EasingOut { get; set; } = Easing.SinIn;

		ScaleAnimation scaleAnimation;
		FadeAnimation fadeAnimation;

		public ScaleOutFadeInAnimation()
		{
			// The settings are copied once here, so setting ScaleIn, ScaleOut, EasingIn or
			// EasingOut after construction does not reach the inner animations.
			scaleAnimation = new ScaleAnimation();
			scaleAnimation.ScaleIn = ScaleIn;
			scaleAnimation.ScaleOut = ScaleOut;

			fadeAnimation = new FadeAnimation();

			scaleAnimation.EasingIn = EasingIn;
			fadeAnimation.EasingOut = EasingOut;
		}

		// Delegate to ScaleAnimation when the popup appears
		public Task Appearing(View content, PopupPage page)
		{
			return scaleAnimation.Appearing(content, page);
		}

		// Delegate to FadeAnimation when the popup disappears
		public Task Disappearing(View content, PopupPage page)
		{
			return fadeAnimation.Disappearing(content, page);
		}

		/// <summary>
		/// Only the fade animation is disposed, because it runs last when the popup closes.
		/// </summary>
		public void Disposing(View content, PopupPage page)
		{
			fadeAnimation.Disposing(content, page);
		}

		/// <summary>
		/// The scale animation prepares the content, because it runs first when the popup appears.
		/// </summary>
		public void Preparing(View content, PopupPage page)
		{
			scaleAnimation.Preparing(content, page);
		}
	}
}
