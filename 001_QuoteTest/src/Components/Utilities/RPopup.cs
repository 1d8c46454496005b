/*
 * Base popup page built on Rg.Plugins.Popup. It runs OnStart once, on the first OnAppearing, and
 * can replace its background with a blurred screenshot. Its virtual hooks return default answers
 * for when to close, and it removes itself through PopupManager. Subclasses can lay out children
 * inside padding that combines the flagged system padding with iOS safe-area insets.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Enums;
using QuoteTest.Scripts.Utilities.Screenshot;
using Device = Xamarin.Forms.Device;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Components.Popups;

namespace QuoteTest.Components.Utilities
{
    	public class RPopup : PopupPage, IRPopup
    	{
		/// <summary>
		/// Set before OnStart runs, so pages that appear again skip it.
		/// </summary>
		private bool onStartDone = false;
		protected virtual void OnStart()
		{
		}

        	protected override void  OnAppearing()
        	{
			base.OnAppearing();
			if (!onStartDone)
			{
				onStartDone = true;
				OnStart();			
			}
        	}

		/// <summary>
		/// Requests a blurred capture on the main thread, then switches back to the main thread to
		/// set the background. The try block covers only starting the capture; the continuation
		/// runs later, outside it. The stream factory wraps the captured bytes in a new
		/// MemoryStream each time the image source opens it.
		/// </summary>
		public void BlurBackground()
		{
			_ = Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => {
				try
				{
					ScreenshotService.Current
						.CaptureBlurred()
						.ContinueWith(streamTask =>
						{
							Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
							{
								BackgroundImageSource = ImageSource.FromStream(() =>
								{
									return new MemoryStream(streamTask.Result);
								});
							});
						});
				}
				catch(Exception ex)
				{
					AnalyticsTracker.TrackError(ex);
				}
			});
		}

		/// <summary>
		/// Default answers for these questions are true; subclasses override them to keep the popup
		/// open.
		/// </summary>
		public virtual bool CloseOnNavigationClick()
		{
			return true;
		}

		public virtual bool CloseOnRelogin()
		{
			return true;
		}

		public virtual void OnCloseOnRelogin()
		{

		}

		public virtual void OnResume()
		{

		}

		public virtual void OnSleep()
		{

		}

		public virtual void OnClose()
		{

		}

		public virtual bool CloseOnBackButtonPressed()
		{
			return true;
		}

		/// <summary>
		/// async void, so callers cannot await the removal or observe its exceptions.
		/// </summary>
		public async void Close(bool animate = true)
		{
			await PopupManager.RemovePageAsync(this, animate);
		}

		/// <summary>
		/// OnClose runs only when background clicks are set to close the page; base's result is
		/// returned unchanged.
		/// </summary>
		protected override bool OnBackgroundClicked()
		{
			bool flag = base.OnBackgroundClicked();
			if (base.CloseWhenBackgroundIsClicked)
			{
				OnClose();
			}
			return flag;
		}

		/// <summary>
		/// Left and right come from SystemPadding when flagged. Top and bottom come from flagged
		/// SystemPadding on Android, but from safe-area insets on iOS regardless of flags. Example:
		/// width 400 with left 10 gives x+10 and width 390, and top 44 with bottom 34 reduces
		/// height by 78.
		/// </summary>
		protected virtual void LayoutChilrenWithCustomSystemPadding(double x, double y, double width, double height)
		{
			var SystemPadding = base.SystemPadding;
			var SystemPaddingSides = base.SystemPaddingSides;
			double left = 0;
			double top = 0;
			double right = 0;
			double bottom = 0;
			if (SystemPaddingSides.HasFlag(PaddingSide.Left))
				left = SystemPadding.Left;
			if (SystemPaddingSides.HasFlag(PaddingSide.Right))
				right = SystemPadding.Right;
			if (Device.RuntimePlatform == Device.Android)
			{
				if (SystemPaddingSides.HasFlag(PaddingSide.Bottom))
					bottom = SystemPadding.Bottom;
				if (SystemPaddingSides.HasFlag(PaddingSide.Top))
					top = SystemPadding.Top;
			}
			else if (Device.RuntimePlatform == Device.iOS)
			{
				var safeAreaInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
				bottom = safeAreaInsets.Bottom;
				top = safeAreaInsets.Top;
			}
			height = height - (top + bottom);
			x = x + left;
			y = y + top;
			width = width - (left + right);
			LayoutChildren(x, y, width, height);
		}
	}
}
