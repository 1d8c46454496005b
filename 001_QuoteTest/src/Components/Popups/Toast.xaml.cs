/*
 * Shows a short popup notice with an optional title, text and icon, and removes it by itself after
 * a few seconds. The static factories choose a glyph and a color resource key, and the Show
 * methods push the result through PopupManager. Each instance subscribes to the shared one-second
 * Ticker when it is built and unsubscribes when it disappears.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Toast : RPopup
	{
		private const int DurationInSeconds = 4;
		/// <summary>
		/// Counts Ticker events from construction, not from when the popup appears. With
		/// DurationInSeconds at 4, the fourth tick requests removal.
		/// </summary>
		private int secondsPassed;

		public Toast()
		{
			InitializeComponent();
			Ticker.Tick1Second += Tick;
		}

		private void Tick()
		{
			secondsPassed++;

			// Using >= means removal is requested again on every later tick while the handler
			// stays subscribed.
			if (secondsPassed >= DurationInSeconds)
			{
				PopupManager.RemovePageAsync(this);
			}
		}

		/// <summary>
		/// Each part is hidden when its argument is null or empty, so a Toast can show only a title
		/// or only an icon.
		/// </summary>
		public Toast(
			string text, string glyph = null, string title = null, string glyphColor = null) : this()
		{
			lblText.Text = text;
			lblText.IsVisible = !string.IsNullOrEmpty(text);

			((FontImageSource)icon.Source).Glyph = glyph;
			icon.IsVisible = !string.IsNullOrEmpty(glyph);

			lblTitle.Text = title;
			lblTitle.IsVisible = !string.IsNullOrEmpty(title);

			// The color is bound to a resource key, so it follows changes to that resource. With
			// null, the icon keeps its existing color.
			if (glyphColor != null)
			{
				(icon.Source as FontImageSource).SetDynamicResource(FontImageSource.ColorProperty, glyphColor);
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Unsubscribing stops Ticker from holding a closed Toast and triggering further
			// removals.
			Ticker.Tick1Second -= Tick;
		}

		public static Toast Success(string text, string title = null)
		{
			return new Toast(text, "\uF133", title, "ToastSuccessColor");
		}

		public static Toast Alert(string text, string title = null)
		{
			return new Toast(text, "\uF026", title, "ToastAlertColor");
		}

		public static Toast Info(string text, string title = null)
		{
			return new Toast(text, "\uF2FC", title);
		}

		public static async System.Threading.Tasks.Task ShowAlert(string text, string title = null)
		{
			await PopupManager.PushModalAsync(Alert(text, title));
		}

		public static async System.Threading.Tasks.Task ShowInfo(string text, string title = null)
		{
			await PopupManager.PushModalAsync(Info(text, title));
		}

		public static async System.Threading.Tasks.Task ShowSucces(string text, string title = null)
		{
			await PopupManager.PushModalAsync(Success(text, title));
		}

		public static async System.Threading.Tasks.Task ShowNotImplemented()
		{
			await PopupManager.PushModalAsync(Info("We should design this feature!", "Not Implemented"));
		}

		protected override bool OnBackgroundClicked()
		{
			// Records the close for analytics before the base popup handles the background tap.
			UserInteractionAnalyticTracking.PopupClosed();
			return base.OnBackgroundClicked();
		}
	}
}
