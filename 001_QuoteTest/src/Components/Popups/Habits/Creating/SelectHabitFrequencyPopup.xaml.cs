/*
 * A modal popup for choosing how often a habit repeats: per day, week or month, with a count from
 * 1 to 10. The constructor maps the habit's frequency unit to a tab index, sets both the Switcher
 * and the TabHost to it, and loads the count and selected days. Tab changes and day selection
 * refresh the label and the Apply button. Apply writes the unit and count back into the wrapper,
 * plus the days when the daily tab is active, then runs the callback and closes.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Utilities;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Creating
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectHabitFrequencyPopup : RPopup
	{
		private Action callback;
		private HabitWrapper habit;
		public int FrequencyNumber;

		public const int MinFrequencyNumber = 1;
		public const int MaxFrequencyNumber = 10;

		public SelectHabitFrequencyPopup(HabitWrapper habitWrapper, Action callback)
		{
			InitializeComponent();

			this.callback = callback;
			this.habit = habitWrapper;

			// The tab order is day, week, month, so any unit other than Week or Month, including
			// Day, falls to index 0.
			var index = 0;

			if (habit.FrequencyUnit == (int)eHabitFrequencyUnit.Week)
			{
				index = 1;
			}
			else if (habit.FrequencyUnit == (int)eHabitFrequencyUnit.Month)
			{
				index = 2;
			}

			Switcher.SelectedIndex = index;
			TabHost.SelectedIndex = index;

			FrequencyNumber = habit.FrequencyNumber;
			// Reminder days are written back only if the daily tab is active when Apply is
			// pressed.
			DailyFrequencyPage.SelectedDays = habitWrapper.ReminderDays;
			UpdateFrequencyLabel();
		}

		public static Task Show(HabitWrapper habitWrapper, Action callback)
		{
			return PopupManager.PushModalAsync(new SelectHabitFrequencyPopup(habitWrapper, callback), true);
		}

		private void TabHost_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (TabHostView.SelectedIndexProperty.PropertyName.Equals(e.PropertyName))
			{
				Switcher.SelectedIndex = TabHost.SelectedIndex;
				UpdateFrequencyLabel();
				UpdateApplyButton();
			}
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// Children are laid out at the fixed design width, with the height divided by the
			// scale. MainHolder is then scaled by the same factor, so the result fills the real
			// width.
			var scale = ViewUtility.CalculateScaleForWidth(width);

			if (Device.RuntimePlatform == Device.iOS)
			{
				var safeArea = On<iOS>().SafeAreaInsets();
				// On iOS the bottom safe-area inset is removed before scaling, so content is not
				// laid out beneath it.
				height -= safeArea.Bottom;
			}

			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
			this.MainHolder.Scale = scale;
		}

		private void UpdateFrequencyLabel()
		{
			this.TimesCountLabel.Text = FrequencyNumber.ToString();

			switch (this.Switcher.SelectedIndex)
			{
				case 0: this.TimesPerDayLabel.Text = "Times per day"; break;
				case 1: this.TimesPerDayLabel.Text = "Times per week"; break;
				case 2: this.TimesPerDayLabel.Text = "Times per month"; break;
				default:
					break;
			}
		}

		private void IconMinus_OnTapped(object sender, EventArgs e)
		{
			// The count is clamped, so at 1 a further minus tap leaves it at 1.
			FrequencyNumber = Math.Max(MinFrequencyNumber, FrequencyNumber - 1);
			UpdateFrequencyLabel();
		}

		private void IconPlus_OnTapped(object sender, EventArgs e)
		{
			FrequencyNumber = Math.Min(MaxFrequencyNumber, FrequencyNumber + 1);
			UpdateFrequencyLabel();
		}

		private void DailyFreqencyPage_OnDayWeekSelectionChanged(object sender, EventArgs e)
		{
			UpdateApplyButton();
		}

		private void UpdateApplyButton()
		{
			if (this.Switcher.SelectedIndex == 0)
			{
				// On the daily tab, Apply stays disabled until SelectedDays is nonzero.
				this.BtnApply.IsEnabled = DailyFrequencyPage.SelectedDays > 0;
			}
			else
			{
				this.BtnApply.IsEnabled = true;
			}
		}

		private void BtnApply_Clicked(object sender, EventArgs e)
		{
			if (this.Switcher.SelectedIndex == 0)
			{
				habit.FrequencyUnit = (int)eHabitFrequencyUnit.Day;
				habit.ReminderDays = DailyFrequencyPage.SelectedDays;
			}
			else if (this.Switcher.SelectedIndex == 1) { habit.FrequencyUnit = (int)eHabitFrequencyUnit.Week; }
			else if (this.Switcher.SelectedIndex == 2) { habit.FrequencyUnit = (int)eHabitFrequencyUnit.Month; }

			habit.FrequencyNumber = FrequencyNumber;

			// The callback runs after the wrapper is updated and before the popup closes.
			callback?.Invoke();
			Close(true);
		}			
	}
}
