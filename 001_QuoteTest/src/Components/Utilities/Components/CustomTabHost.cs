/*
 * On iOS tablets, lays out the tab host at a fixed design width and then scales it by a factor
 * computed from the real width; on every other device it lays out normally.
 */
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Utilities.Components
{
	using Sharpnado.Presentation.Forms.CustomViews.Tabs;
	using Xamarin.Forms;

	public class CustomTabHost : TabHostView
	{
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
			{
				// Scaling pivots on the bottom-left corner, so the tabs stay aligned to that
				// corner.
				AnchorX = 0;
				AnchorY = 1;

				double scale = ViewUtility.CalculateScaleForWidth(width);
				double tabHostScreenWidth = ViewUtility.MadeForWidth;

				base.LayoutChildren(x, y, tabHostScreenWidth, height);

				this.Scale = scale;
			}
			else
			{
				base.LayoutChildren(x, y, width, height);
			}
		}
	}
}
