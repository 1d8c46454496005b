/*
 * Shows a modal first-run popup whose carousel steps fill a shared FtueData object; when the
 * carousel finishes, a habit is created from it if complete, then the popup closes and the
 * tutorial step is marked done. Layout scales the content from a fixed design width, minus iOS
 * safe areas.
 */
using System;
using QuoteTest.Components.Ftue;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Ftue {

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CreateProgressHabitPopup : RPopup {
	private readonly FtueData ftueData;
	public CreateProgressHabitPopup() {
		InitializeComponent();

		ftueData            = new FtueData();
		CarouselStepsHolder.BindingContext = ftueData;
		CarouselStepsHolder.Initialize();
	}

	public static System.Threading.Tasks.Task Show() {
		CreateProgressHabitPopup popup   = new CreateProgressHabitPopup();
		System.Threading.Tasks.Task      popUpTask = PopupManager.PushModalAsync(popup, true);

		return popUpTask;
	}

	protected override void LayoutChildren(double x, double y, double width, double height) {
		double scale = Scripts.Utilities.ViewUtility.CalculateScaleForWidth(width);

		if (Xamarin.Forms.Device.RuntimePlatform == "iOS") {
			Thickness safeAreaMargins = this.On<iOS>().SafeAreaInsets();
			y      += safeAreaMargins.Top;
			height -= safeAreaMargins.Bottom + safeAreaMargins.Top;
		}

		// Lays out at the design width with height divided by scale, then scales MainHolder back
		// up; e.g. scale 2 and height 800 lays out 400 units, drawn at 800.
		base.LayoutChildren(x, y, Scripts.Utilities.ViewUtility.MadeForWidth, height / scale);
		MainHolder.Scale = scale;
	}

	private async void CarouselStepsHolder_OnOnFinished(object sender, EventArgs e) {
		// Blocks input while the habit creation is awaited.
		IsEnabled = false;
		// If either value is missing, no habit is created, yet the popup still closes and
		// completes the step.
		if (ftueData.Principle != null &&
		    ftueData.HabitMsg  != null) {
			await HabitModel.Instance.CreateHabit(PrinciplesModel.Instance.LifePrinciples,
			                                      ftueData.Principle,
			                                      ftueData.HabitMsg);

			var dict = new System.Collections.Generic.Dictionary<string, object> {{"habitName", ftueData.HabitMsg.name}};
			AnalyticsTracker.SendEvent("SecondHabitCreated", dict);
		}

		Close(true);
		TutorialModel.Instance.CompleteTutorialStep(TutorialStepType.CreateProgressHabit);
	}

	public override bool CloseOnBackButtonPressed() {
		// The back button never dismisses it; only finishing the carousel does.
		return false;
	}
}

}
