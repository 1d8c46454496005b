/*
 * Shows a modal popup with edit and delete actions for one mood entry. Show builds the popup and
 * pushes it through PopupManager, and the constructor hides whichever actions the entry's CanEdit
 * and CanDelete flags disallow. Edit waits for the edit check-in popup to finish before closing
 * this one. Delete asks for confirmation first, then deletes through MoodsModel and closes this
 * popup and any open preview popup.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Moods {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MoodEntryMoreOptionsPopup : RPopup {
		private MoodEntryWrapper moodEntryWrapper;

		#region StaticMethods
		public static Task Show(MoodEntryWrapper moodEntryWrapper) {
			MoodEntryMoreOptionsPopup popup = new MoodEntryMoreOptionsPopup(moodEntryWrapper);
			return PopupManager.PushModalAsync(popup, true);
		}
		#endregion //StaticMethods

		#region LifeCycleMethods
		public MoodEntryMoreOptionsPopup(MoodEntryWrapper moodEntryWrapper) {
			InitializeComponent();

			this.moodEntryWrapper = moodEntryWrapper;
			EditOption.IsVisible = moodEntryWrapper.CanEdit;
			DeleteIcon.IsVisible = moodEntryWrapper.CanDelete;
			// Called only after both visibility flags are set, so it runs against the final set of
			// visible options.
			MoreOptionsHolder.UpdateSeparator();
		}
		#endregion //LifeCycleMethods

		#region PrivateAPI
		private async void OnEditEntryTapped(object sender, System.EventArgs e) {
			await MoodCheckInPopup.ShowForEdit(moodEntryWrapper);
			Close(true);
		}

		private void BtnClose_OnClicked(object sender, System.EventArgs e) {
			Close(true);
		}

		private void DeleteIcon_OnOnTapped(object sender, System.EventArgs e) {
			UserDialogs.Instance.Confirm(new ConfirmConfig {
				OkText = "Yes",
				CancelText = "No",
				Message = "Are you sure want to delete this mood entry?",
				Title = "Please Confirm",
				OnAction = OnDeleteConfirmResponse
			});
		}

		private void OnDeleteConfirmResponse(bool confirmed) {
			if (confirmed) {
				// Disables the popup so no further taps reach it while the entry is deleted and
				// the popups close.
				IsEnabled = false;
				MoodsModel.Instance.DeleteMoodEntry(moodEntryWrapper);
				Close(true);
				
				// Null-conditional call skips this step when no preview popup is open.
				MoodEntryPreviewPopup openedPopup = PopupManager.FindOpenedPopup<MoodEntryPreviewPopup>();
				openedPopup?.Close(true);
			}
		}
		#endregion //PrivateAPI
		
		#region ScreenSizeChange
		/// <summary>
		/// Lays children out at the fixed design width, then scales MainHolder by the factor
		/// computed for the real width.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height) {
			double scale = ViewUtility.CalculateScaleForWidth(width);
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
			MainHolder.Scale = scale;
		}
		#endregion //ScreenSizeChange
	}
}
