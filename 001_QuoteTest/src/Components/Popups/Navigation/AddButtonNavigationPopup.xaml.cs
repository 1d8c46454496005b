/*
 * A modal menu that offers three add actions: a habit, a mood check-in for today, or a principle.
 * Show hides the main page's add button before pushing the popup, and the close paths call
 * ShowAddHabitButton on the main page. Each action plays a click animation on its button, awaits
 * the next popup, then closes this one. Layout is done at a fixed design width and scaled to fit.
 */
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.Popups.Moods;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Navigation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddButtonNavigationPopup : RPopup
	{
		public AddButtonNavigationPopup()
		{
			InitializeComponent();

			// Falls back to white when the resource is missing or is not a Color.
			var tint = Color.White;
			if (Application.Current.Resources["DefaultBackgroundColor"] is Color color)
				tint = color;
			Sharpnado.Presentation.Forms.Effects.ImageEffect.SetTintColor(PrincipleIcon,
																		  tint);
		}

		public static Task Show()
		{
			(Application.Current.MainPage as MainPage)?.HideAddButton();
			return PopupManager.PushModalAsync(new AddButtonNavigationPopup(), true);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			var scale = ViewUtility.CalculateScaleForWidth(width);

			if (Device.RuntimePlatform == Device.iOS)
			{
				var safeInset = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
				// The iOS bottom safe-area inset is removed before scaling, so the scaled content
				// ends above that inset.
				height -= safeInset.Bottom;
			}

			// Children are laid out as if the screen were MadeForWidth wide and height / scale
			// tall, then shrunk by MainHolder.Scale. For example, a scale of 0.5 turns a height of
			// 800 into 1600 layout units, which scale back to 800.
			base.LayoutChildren(x,
								y,
								ViewUtility.MadeForWidth,
								height / scale);

			MainHolder.Scale = scale;
		}

		private async void OnAddHabitClicked(object sender, EventArgs e)
		{
			AnimationUtils.ButtonClickAnimation(AddHabitFrame);

			// When no more habits may be added, the payment conversion popup opens with the
			// AddHabit reason instead.
			if (ProgressionUtil.CanAddHabit())
				await ChoseHabitCreationTypePopup.Show();
			else
				await PaymentConversionPopup.Show(true, GoPremiumReason.AddHabit);

			Close(true);
		}

		private void OnCloseButtonClicked(object sender, EventArgs e)
		{
			(Application.Current.MainPage as MainPage)?.ShowAddHabitButton();
			Close(true);
		}

        public override void OnClose()
        {
            base.OnClose();
			(Application.Current.MainPage as MainPage)?.ShowAddHabitButton();
        }

		private async void OnAddMoodClicked(object sender, EventArgs e)
		{
			AnimationUtils.ButtonClickAnimation(AddMoodHabit);

			var moodHabit = MoodsModel.Instance.GetMoodHabitForChecking(true);
			// The check-in is dated to midnight of today.
			var today = TimeUtil.GetTodayMidnight();
			await MoodCheckInPopup.Show(moodHabit,
										today,
										MoodCheckInType.Regular);
			Close(true);
		}

		private void PositionLabels()
		{
			// Each label sits left of its button: half its own width plus half the button's width
			// plus a 10-unit gap, following the button's TranslationX. It relies on measured
			// widths, so it runs again whenever a width changes.
			AddHabitLabel.TranslationX = -AddHabitLabel.Width / 2 - AddHabitFrame.Width / 2 - 10 + AddHabitFrame.TranslationX;
			MoodLabel.TranslationX = -MoodLabel.Width / 2 - AddMoodHabit.Width / 2 - 10 + AddMoodHabit.TranslationX;
			AddPrincipleLabel.TranslationX = -AddPrincipleLabel.Width / 2 - AddPrincipleFrame.Width / 2 - 10 + AddPrincipleFrame.TranslationX;
		}

		private void LabelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only width changes move the labels.
			if (VisualElement.WidthProperty.PropertyName.Equals(e.PropertyName))
				PositionLabels();
		}

		private async void OnAddPrincipleClicked(object sender, EventArgs e)
		{
			AnimationUtils.ButtonClickAnimation(AddPrincipleFrame);

			await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList);
			Close(true);
		}

		private void OnBackgroundTaped(object sender, EventArgs e)
		{
			Close(true);
		}
	}
}
