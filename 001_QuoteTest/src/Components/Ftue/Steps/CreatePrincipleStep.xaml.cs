/*
 * A step in the Ftue carousel where the user writes a principle for their top-ranked core value.
 * Prepare shows that value upper-cased. Next stays enabled only while the editor holds
 * non-whitespace text. BeforeHide saves the text with the value name into the shared FtueData.
 */
using System;
using Xamarin.Forms;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Ftue.Steps
{
	public partial class CreatePrincipleStep : BaseCarouselStep
	{
		public CreatePrincipleStep ()
		{
			InitializeComponent ();
		}

		protected override View BtnNextView { get => BtnNext; }

		public override void Prepare(object context, int stepIndex)
		{
			base.Prepare(context, stepIndex);

			// Any other context leaves the displayed value as it was.
			if (context is FtueData ftueData)
			{
				CoreValueRenderer.CoreValue = ftueData.TopRankedCoreValue.CoreValueName.ToUpperInvariant();
			}
		}

		private void BtnNext_Clicked(object sender, EventArgs e)
		{
			Next();
		}

		public override void Show(object context)
		{
			base.Show(context);

			// Refreshing here makes the button match text already in the editor when the step
			// reappears.
			UpdateButton();
		}

		public override void BeforeHide(object context)
		{
			base.BeforeHide(context);

			if (context is FtueData ftueData)
			{
				// This replaces any earlier principle and keeps the core value name in its
				// original case, unlike the upper-cased display.
				ftueData.Principle = new PrincipleMsg()
				{
					coreValue = ftueData.TopRankedCoreValue.CoreValueName,
					title = PrincipleTextEditor.Text
				};
			}
		}

		private void Editor_TextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateButton();	
		}

		void UpdateButton()
		{
			BtnNext.IsEnabled = !string.IsNullOrWhiteSpace(PrincipleTextEditor.Text);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double scaleWidth = ViewUtility.CalculateScaleForWidth(width);

			// Children are laid out at the fixed design width, then the holders are scaled to fit
			// the real width.
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

			MainHolder.ScaleX = scaleWidth;
			ContentHolder.ScaleY = scaleWidth;
			BtnNext.ScaleY = scaleWidth;
		}
	}
}
