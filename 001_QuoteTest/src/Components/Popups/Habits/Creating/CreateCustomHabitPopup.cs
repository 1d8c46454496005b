/*
 * Lets the user create a new habit or edit an existing one in a modal popup, covering name, icon,
 * principle, frequency, reminders and trigger. The static Show methods push the popup. In edit
 * mode the popup works on a deep clone and keeps the passed habit as the original to compare
 * against. Picker popups opened from the tap handlers report back through callbacks, which refresh
 * the matching label and re-run UpdateCreateButton. BtnCreate_Clicked checks the name and
 * principle, then creates or updates the habit through HabitModel and closes the popup.
 */
using Acr.UserDialogs;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities.Components;
using QuoteTest.Components.Utilities.Image;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Components.Popups.Habits.Creating
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateCustomHabitPopup : RPopup
	{
		/// <summary>
		/// Selected principle, kept in step with currentHabit.MyPrinciple by the constructor and
		/// OnPrincipleSelected; the create button and the save path both require it to be non-null.
		/// </summary>
		private PrincipleWrapper principleWrapper;
		/// <summary>
		/// Working copy that all edits go to: the caller's own object in create mode, a deep clone
		/// in edit mode.
		/// </summary>
		private HabitWrapper currentHabit;
		/// <summary>
		/// Stays null in create mode, so UpdateCreateButton and BtnCreate_Clicked use it as the
		/// create-versus-edit marker and as the baseline for spotting changes.
		/// </summary>
		private HabitWrapper originalHabit;
		private Action<HabitWrapper> onCreated;
		/// <summary>
		/// Read only by CloseOnBackButtonPressed to decide whether to ask about discarding changes.
		/// </summary>
		private bool isForEdit;
		private const string TooltipString = "Final ingredient of an effective habit is a good **trigger.**\n\nTriggers need to be actions that you are already performing in your life.\n\nLater you can even use other habits as triggers for new habits!";
		private bool initialized;

		public CreateCustomHabitPopup(HabitWrapper habitWrapper, bool isForEdit = false, Action<HabitWrapper> onCreated = null)
		{
			InitializeComponent();
			this.isForEdit = isForEdit;
			this.onCreated = onCreated;
			// In create mode no clone is made, so edits go straight into the object the caller
			// passed.
			if (!isForEdit)
			{
				currentHabit = habitWrapper;
			}
			else
			{
				originalHabit = habitWrapper;
				currentHabit = habitWrapper.DeepClone();
			}

			// The fallback icon is written to the passed wrapper; in create mode that is the same
			// object as currentHabit.
			if (string.IsNullOrEmpty(habitWrapper.Icon))
			{
				habitWrapper.Icon = AppMechanics.Instance.habitSettings.habitIcons.GetRandom();
			}

			InitHabitData();
			UpdateFrequencyHolder();
			UpdateCreateButton();
			UpdateReminderText();
			UpdateTrigger();
			if (habitWrapper.MyPrinciple != null)
			{
				principleWrapper = habitWrapper.MyPrinciple;
				UpdatePrincipleHolder();
			}

			// A positive Id marks a habit that already exists, so the texts switch to editing
			// wording whichever mode was passed.
			if (habitWrapper.Id > 0)
			{
				TitleComponent.TitleText = "Edit habit";
				BtnCreate.Text = "Save";
			}			
			EnableComponents();
		}

		private  void InitGestureRecognizers()
		{
			// The tap handlers are added only while either tutorial step is still incomplete; each
			// one shows a "finish the intro" tooltip instead of opening an editor.
			if (!TutorialModel.Instance.IsCompleted(TutorialStepType.CreateMoodHabit) || !TutorialModel.Instance.IsCompleted(TutorialStepType.CreateSecondHabit))
			{
				TapGestureRecognizer tapGestureRecognizerPrinciple = new TapGestureRecognizer();
				tapGestureRecognizerPrinciple.Tapped += OnPrincipleStackLayoutTapped;
				PrincipleHolder.GestureRecognizers.Add(tapGestureRecognizerPrinciple);

				TapGestureRecognizer tapGestureRecognizerHabit = new TapGestureRecognizer();
				tapGestureRecognizerHabit.Tapped += OnHabitHolderTapped;
				HabitHolder.GestureRecognizers.Add(tapGestureRecognizerHabit);

				TapGestureRecognizer tapGestureRecognizerTrigger = new TapGestureRecognizer();
				tapGestureRecognizerTrigger.Tapped += OnTriggerGestureOnTapped;
				TriggerHolder.GestureRecognizers.Add(tapGestureRecognizerTrigger);
			}
		}

		/// <summary>
		/// Detaches the principle and habit holder tap handlers that InitGestureRecognizers may
		/// have added, after the base close logic runs.
		/// </summary>
		public override void OnClose()
		{
			base.OnClose();
			foreach (IGestureRecognizer gesture in PrincipleHolder.GestureRecognizers)
			{
				if (gesture is TapGestureRecognizer tapGesture)
				{
					tapGesture.Tapped -= OnPrincipleStackLayoutTapped;
				}
			}

			foreach (IGestureRecognizer gesture in HabitHolder.GestureRecognizers)
			{
				if (gesture is TapGestureRecognizer tapGesture)
				{
					tapGesture.Tapped -= OnHabitHolderTapped;
				}
			}
		}

		private void EnableComponents()
		{
			// Reflect-principle and mood habits keep a fixed icon, principle and name; mood habits
			// also lock the frequency, dimmed to 30% opacity.
			if (currentHabit.IsReflectPrinciple || currentHabit.IsMoodHabit)
			{
				ChangeIcon.IsEnabled = false;
				ChangeIcon.InputTransparent = true;
				ChangeIcon.SetDynamicResource(IconFontImage.IconColorProperty, "HomeScreenWidgetBackgroundColor");
				double opacity = 0.3;

				PrincipleFrame.IsEnabled = false;
				HabitFrame.IsEnabled = false;
				HabitName.InputTransparent = true;
				HabitNameEditIcon.IsEnabled = false;
				HabitNameEditIcon.InputTransparent = true;
				HabitNameEditIcon.SetDynamicResource(IconFontImage.IconColorProperty, "HomeScreenWidgetBackgroundColor");

				if (currentHabit.IsMoodHabit)
				{
					FrequencyHolder.IsEnabled = false;
					FrequencyHolder.Opacity = opacity;
				}
			}
		}

		private void UpdateTrigger()
		{
			if (string.IsNullOrEmpty(currentHabit.Trigger))
			{
				TriggerLabel.Text = "None";
				return;
			}

			TriggerLabel.Text = currentHabit.Trigger;
		}

		private void InitHabitData()
		{
			HabitName.Text = currentHabit.Name;
		}

		private void UpdateReminderText()
		{
			// Three display cases: no reminders gives "Off", more than one gives "Multiple", and
			// exactly one shows its time with each part padded by D2, so 7 hours and 5 minutes
			// become "07" and "05".
			if (currentHabit.Reminders.IsNullOrEmpty())
			{
				ReminderText.Text = "Off";
			}
			else if (currentHabit.Reminders.Count > 1)
			{
				ReminderText.Text = "Multiple";
			}
			else
			{
				ReminderText.Text = "{0}:{1}".SwapPlaceholders(currentHabit.Reminders[0].Hours.ToString("D2"),
					currentHabit.Reminders[0].Minutes.ToString("D2"));
			}
			// A reminder change can be the only edit, so the save button state must be
			// re-evaluated here.
			UpdateCreateButton();
		}

		public static Task ShowForEdit(HabitWrapper habitWrapper)
		{
			return PopupManager.PushModalAsync(new CreateCustomHabitPopup(habitWrapper, true), true);
		}

		public static Task Show(Action<HabitWrapper> onCreated = null)
		{
			return PopupManager.PushModalAsync(new CreateCustomHabitPopup(new HabitWrapper(), false, onCreated), true);
		}

		public static Task Show(HabitWrapper habitWrapper, Action<HabitWrapper> onCreated = null)
		{
			return PopupManager.PushModalAsync(new CreateCustomHabitPopup(habitWrapper, false, onCreated), true);
		}

		/// <summary>
		/// Lays the content out at the fixed design width and then scales MainHolder to fit the
		/// real width. For example, with a scale of 1.2 and a height of 800, the children get 800 /
		/// 1.2 ≈ 666.7 and end up 800 tall after scaling.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double scale = ViewUtility.CalculateScaleForWidth(width);

			// On iOS the safe-area insets are removed first, moving the origin down by the top
			// inset and reducing the height by both insets.
			if (Device.RuntimePlatform == Device.iOS && Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>()) is Thickness thickness)
			{
				y += thickness.Top;
				height -= (thickness.Bottom + thickness.Top);
			}

			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
			MainHolder.Scale = scale;

			if (!initialized)
			{
				initialized = true;
			}
		}

		private async void OnChangePrincipleTapped(object sender, EventArgs e)
		{
			await SelectPrinciplePopup.Show(OnPrincipleSelected);
		}

		private void OnPrincipleSelected(PrincipleWrapper principle)
		{
			principleWrapper = principle;
			currentHabit.MyPrinciple = principle;
			UpdatePrincipleHolder();
		}

		private void OnFrequencyUpdated()
		{
			UpdateFrequencyHolder();
		}

		private void UpdatePrincipleHolder()
		{
			if (principleWrapper != null)
			{
				PrincipleText.IsVisible = true;
				PrincipleText.Text = principleWrapper.Title;
				// Once a principle is chosen, the icon glyph switches to show the principle can be
				// changed.
				ChangeIcon.Glyph = "\uF4E1";
			}

			UpdateCreateButton();
		}

		private void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The name is stored trimmed, so a name made only of spaces is saved as an empty
			// string and fails validation.
			currentHabit.Name = e.NewTextValue.Trim();
			UpdateCreateButton();
		}

		private void UpdateCreateButton()
		{
			// In create mode the button's enabled state is never changed here; BtnCreate_Clicked
			// does the validation instead.
			if (originalHabit == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(currentHabit.Name))
			{
				BtnCreate.IsEnabled = false;
				return;
			}

			if (string.IsNullOrEmpty(currentHabit.Name.Trim()))
			{
				BtnCreate.IsEnabled = false;
				return;
			}

			if (principleWrapper == null)
			{
				BtnCreate.IsEnabled = false;
				return;
			}

			// In edit mode the button stays disabled until the clone differs from the original.
			// CloseOnBackButtonPressed relies on this by treating an enabled button as "unsaved
			// changes".
			if (originalHabit != null && HabitWrapper.HaveSameData(originalHabit, currentHabit))
			{
				BtnCreate.IsEnabled = false;
				return;
			}

			BtnCreate.IsEnabled = true;
		}

		private async void ShowTooltip()
		{
			try
			{
				var position = Components.Tutorial.TooltipPosition.Top;
				Rectangle screenFrame = ViewUtility.GetScreenFrame(TriggerFrame);
				screenFrame = new Rectangle(screenFrame.X, screenFrame.Y, screenFrame.Width, screenFrame.Height);
				var tooltipData = new TooltipData(TriggerFrame, position, TooltipString);
				// Highlights the trigger frame with corners matching its CornerRadius. Because the
				// method is async void, exceptions are caught and sent to analytics rather than
				// left to escape.
				await TutorialOverlay.ShowHighlight(screenFrame, tooltipData, null, false, true, true, true, false,
					new Thickness(TriggerFrame.CornerRadius), false);
			}
			catch (Exception exception)
			{
				AnalyticsTracker.TrackError(exception);
			}
		}

		private async void BtnCreate_Clicked(object sender, EventArgs e)
		{
			// Each missing field scrolls into view and its border flashes to the warning colour
			// and back, 500 ms each way. The original colour is captured before the animation so
			// it can be restored.
			if (string.IsNullOrEmpty(currentHabit.Name))
			{
				var originalColor = HabitFrame.BorderColor;
				await MainScroll.ScrollToAsync(HabitHolder, ScrollToPosition.MakeVisible, animated: false);
				await AnimationUtils.ChangeBorderColorTo(HabitFrame, ColorUtil.GetFromResources("HabitMissingAttributeColor"), 500,
					Easing.SinIn);
				await AnimationUtils.ChangeBorderColorTo(HabitFrame, originalColor,500,
					Easing.SinIn);

				return;
			}

			if (principleWrapper == null)
			{
				var originalColor = PrincipleFrame.BorderColor;
				await MainScroll.ScrollToAsync(PrincipleHolder, ScrollToPosition.MakeVisible, animated: false);
				await AnimationUtils.ChangeBorderColorTo(PrincipleFrame, ColorUtil.GetFromResources("HabitMissingAttributeColor"), 500,
					Easing.SinIn);
				await AnimationUtils.ChangeBorderColorTo(PrincipleFrame, originalColor,500, Easing.SinIn);

				return;
			}

			if (originalHabit != null && HabitWrapper.HaveSameData(originalHabit, currentHabit))
			{
				return;
			}

			// Disabling the button before the awaited save blocks a second tap from saving twice.
			// It also stops the back button from offering to discard changes while the save runs.
			BtnCreate.IsEnabled = false;
			if (originalHabit == null)
			{
				await HabitModel.Instance.CreateHabit(principleWrapper, currentHabit);
			}
			else
			{
				await HabitModel.Instance.UpdateHabit(originalHabit, currentHabit);
			}

			// A creation-type chooser left open underneath is removed, so closing this popup
			// returns past it.
			var popup = PopupManager.FindOpenedPopup<ChoseHabitCreationTypePopup>();
			if (popup != null)
			{
				await PopupManager.RemovePageAsync(popup, false);
			}

			// Callers are told the save finished but always receive null rather than the saved
			// habit.
			onCreated?.Invoke(null);
			Close(true);
		}

		private async void OnIconHolderClicked(object sender, EventArgs e)
		{
			// The click animation is not awaited, so the icon picker opens while it plays.
			AnimationUtils.ButtonClickAnimationAsync(sender as View);
			await SelectHabitIconPopup.Show(OnIconSelected);
		}

		private void OnIconSelected(string iconName)
		{
			currentHabit.Icon = iconName;
			UpdateCreateButton();
		}

		private async void OnFrequencyIconClicked(object sender, EventArgs e)
		{
			await SelectHabitFrequencyPopup.Show(currentHabit, OnFrequencyUpdated);
		}

		private void UpdateFrequencyHolder()
		{
			// FrequencyUnit 1 shows "Daily" only when every reminder day is set, otherwise
			// "Custom"; 2 and 3 map to "Weekly" and "Monthly". Any other value leaves the previous
			// label text.
			if (currentHabit.FrequencyUnit == 1)
			{
				if (currentHabit.ReminderDays == HabitWrapper.ReminderDaysAll)
				{
					FrequencyTypeLabel.Text = "Daily";
				}
				else
				{
					FrequencyTypeLabel.Text = "Custom";
				}
			}
			else if (currentHabit.FrequencyUnit == 2)
			{
				FrequencyTypeLabel.Text = "Weekly";
			}
			else if (currentHabit.FrequencyUnit == 3)
			{
				FrequencyTypeLabel.Text = "Monthly";
			}

			UpdateCreateButton();
		}

		private async void OnSetRemindersTapped(object sender, EventArgs e)
		{
			await SetHabitReminderPopup.Show(currentHabit, OnRemindersUpdated);
		}

		private void OnRemindersUpdated()
		{
			UpdateReminderText();
		}

		private async void OnPrincipleHolderTapped(object sender, EventArgs e)
		{
			await SelectPrinciplePopup.Show(OnPrincipleSelected);
		}

		public override bool CloseOnBackButtonPressed()
		{
			// A hidden back button blocks closing altogether. In edit mode an enabled save button
			// means the clone differs from the original, so the user is asked first and the popup
			// stays open until they confirm.
			if (!TitleComponent.BackButtonVisible)
			{
				return false;
			}

			if (isForEdit && BtnCreate.IsEnabled)
			{
				TriggerDiscardChanges();
				return false;
			}

			return true;
		}

		private void TriggerDiscardChanges()
		{
			// The dialog is non-blocking; the answer arrives later through
			// OnDeleteConfirmResponse, and only "Yes" closes the popup.
			UserDialogs.Instance.Confirm(new ConfirmConfig
			{
				OkText = "Yes",
				CancelText = "No",
				Message = "You did not save your changes. Do you want to discard them?",
				Title = "You have unsaved changes",
				OnAction = OnDeleteConfirmResponse
			});
		}

		private  void OnDeleteConfirmResponse(bool confirmed)
		{
			if (confirmed)
			{
				Close(true);
			}
		}

		private void HabitNameEditIcon_OnOnTapped(object sender, EventArgs eventArgs)
		{
			HabitName.Focus();
		}

		private async void OnTriggerHolderClicked(object sender, EventArgs e)
		{
			await SelectHabitTriggerPopup.Show(currentHabit, OnTriggerUpdated);
		}

		private void OnTriggerUpdated()
		{
			UpdateTrigger();
			UpdateCreateButton();
		}

		private void OnPrincipleStackLayoutTapped(object sender, EventArgs e)
		{
			// Only this handler checks for an open tooltip first, so repeated taps on the
			// principle holder do not stack tooltips.
			if (PopupManager.FindOpenedPopup<TooltipPopup>() != null)
			{
				return;
			}

			TooltipPopup.ShowTooltip(new TooltipData(PrincipleHolder, TooltipPosition.Bottom, "You will be able to change this later, let's finish the intro!"));
		}

		private void OnHabitHolderTapped(object sender, EventArgs e)
		{
			TooltipPopup.ShowTooltip(new TooltipData(HabitHolder, TooltipPosition.Bottom, "You will be able to change this later, let's finish the intro!"));
		}

		private void OnTriggerGestureOnTapped(object sender, EventArgs e)
		{
			TooltipPopup.ShowTooltip(new TooltipData(TriggerHolder, TooltipPosition.Bottom, "You will be able to change this later, let's finish the intro!"));
		}
	}
}
