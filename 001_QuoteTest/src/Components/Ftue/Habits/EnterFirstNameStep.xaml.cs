/*
 * A carousel step asks for the user's first name. The Next button is enabled only while the entry
 * holds non-whitespace text, and tapping the background focuses the entry. When the step hides, it
 * copies the text into the FtueData context.
 */
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnterFirstNameStep : BaseCarouselStep
	{
		public EnterFirstNameStep()
		{
			InitializeComponent();
		}

		protected override View BtnNextView => BtnNext;

		public override void Show(object context)
		{
			base.Show(context);
			// Sets the button state on show, since TextChanged fires only on later edits.
			UpdateButton();
		}

		private void BtnNext_Clicked(object sender, EventArgs e)
		{
			Next();
		}

		public override void AfterHide(object context)
		{
			base.AfterHide(context);
			if(context is FtueData data)
			{
				data.Username = NameEntry.Text;
			}
		}

		private void UpdateButton()
		{
			BtnNext.IsEnabled = !string.IsNullOrWhiteSpace(NameEntry.Text);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double scale = ViewUtility.CalculateScaleForWidth(width);
			// Children are laid out at the fixed design width. The lines below then scale
			// MainHolder horizontally and the content and bottom views vertically by the
			// width-derived factor.
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

			MainHolder.ScaleX = scale;
			ContentHolder.ScaleY = scale;
			BottomView.ScaleY = scale;
		}

		private void NameEntry_TextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateButton();
		}

		private void OnBackgroundClicked(object sender, EventArgs e)
		{
			NameEntry.Focus();
		}
	}
}
