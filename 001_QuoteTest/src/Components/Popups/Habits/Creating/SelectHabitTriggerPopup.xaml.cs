/*
 * A modal popup for choosing, typing or clearing a habit's trigger text. The constructor lists the
 * configured triggers except the current one. Tapping an item, confirming a non-empty prompt, or
 * removing the trigger each close the popup, write the habit's Trigger, then invoke the callback.
 * Show builds the popup and pushes it modally.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using ViewUtility = QuoteTest.Scripts.Utilities.ViewUtility;

namespace QuoteTest.Components.Popups.Habits.Creating {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SelectHabitTriggerPopup : RPopup {
		private HabitWrapper habit;
		private Action callback;

		public SelectHabitTriggerPopup (HabitWrapper habitWrapper, Action callback) {
			InitializeComponent ();
			habit = habitWrapper;
			this.callback = callback;
			RemoveCurrent.IsVisible = !string.IsNullOrEmpty (habitWrapper.Trigger);
			// Copies the settings list, so removing the current trigger below leaves the shared
			// list unchanged.
			var datasource = new List<string> (AppMechanics.Instance.habitSettings.triggers);
			if (!string.IsNullOrEmpty (habitWrapper.Trigger)) {
				// Hides the trigger already set; Remove drops only the first equal entry.
				datasource.Remove (habitWrapper.Trigger);
			}

			TriggerList.ItemsSource = datasource;
		}

		public static Task Show (HabitWrapper habitWrapper, Action callback) {
			return PopupManager.PushModalAsync (new SelectHabitTriggerPopup (habitWrapper, callback), true);
		}

		/// <summary>
		/// Children are laid out at the fixed design width with height divided by scale, then
		/// scaled back up. With scale 2 and height 1000, layout uses 500, which fills 1000 once
		/// scaled.
		/// </summary>
		protected override void LayoutChildren (double x, double y, double width, double height) {
			var scale = ViewUtility.CalculateScaleForWidth (width);
			if (Device.RuntimePlatform == "iOS") {
				// On iOS the top and bottom safe-area insets are cut from the usable region.
				var safeAreaInsets = Page.SafeAreaInsets (On<iOS> ());
				y += safeAreaInsets.Top;
				height -= safeAreaInsets.Bottom + safeAreaInsets.Top;
			}
			
			base.LayoutChildren (x, y, ViewUtility.MadeForWidth, height / scale);
			MainHolder.Scale = scale;
		}

		private void SelectHabitTriggerRenderer_OnOnTapped (object sender, string e) {
			if (!string.IsNullOrEmpty (e)) {
				Close (true);
				habit.Trigger = e;
				callback?.Invoke ();
			}
		}

		private void CreateTriggerButton_OnClicked (object sender, EventArgs e) {
			// Blocks repeat prompts while one is open; OnPromptResult re-enables it on cancel or
			// empty text.
			CreateTriggerButton.IsEnabled = false;
			UserDialogs.Instance.Prompt (
				new PromptConfig {
					Message = "Enter your trigger", IsCancellable = true, OnAction = OnPromptResult
				}
			);
		}

		private void OnPromptResult (PromptResult promptResult) {
			if (promptResult.Ok && !string.IsNullOrEmpty (promptResult.Text)) {
				Close (true);
				habit.Trigger = promptResult.Text;
				callback?.Invoke ();
			}
			else {
				CreateTriggerButton.IsEnabled = true;
			}
		}

		private void RemoveCurrent_OnClicked (object sender, EventArgs e) {
			// Guards against a second tap before the popup closes.
			RemoveCurrent.IsEnabled = false;
			habit.Trigger = null;
			Close (true);
			callback?.Invoke ();
		}
	}
}
