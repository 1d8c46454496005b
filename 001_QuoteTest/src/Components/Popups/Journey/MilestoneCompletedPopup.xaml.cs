/*
 * Shows a completed journey milestone as a modal popup. The constructor binds the milestone and
 * its completion message, Show pushes the popup, and once it starts the Next button fades in
 * before background taps may close it.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Journey
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MilestoneCompletedPopup
	{
		private JourneyMilestoneWrapper journeyMilestoneWrapper;

		public MilestoneCompletedPopup(JourneyMilestoneWrapper journeyMilestoneWrapper)
		{
			InitializeComponent();
			this.journeyMilestoneWrapper = journeyMilestoneWrapper;
			MilestoneRenderer.BindingContext = journeyMilestoneWrapper;
			MilestoneRenderer.RemoveFrame();
			CompletionLabel.Text = journeyMilestoneWrapper.Settings.completionMessage;
		}

		public static Task Show(JourneyMilestoneWrapper journeyMilestoneWrapper)
		{
			return PopupManager.PushModalAsync(new MilestoneCompletedPopup(journeyMilestoneWrapper), true);
		}

		protected override void OnStart()
		{
			base.OnStart();
			// Not awaited, so OnStart returns while the fade is still running.
			AnimationFlow();
		}

		private async Task AnimationFlow()
		{
			BtnNext.IsEnabled = true;
			await BtnNext.FadeTo(1, 1000);
			// Set only after the fade finishes, so a background tap cannot dismiss the popup
			// during the animation.
			CloseWhenBackgroundIsClicked = true;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double scale = ViewUtility.CalculateScaleForWidth(width);

			// Children are laid out at the fixed design width and at the height divided by the
			// scale. MainFrame is then scaled by the same factor, so the scaled height equals the
			// real height.
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

			MainFrame.Scale = scale;
		}

		private void BtnNext_OnClicked(object sender, EventArgs e)
		{
			Close(true);
		}
	}
}
