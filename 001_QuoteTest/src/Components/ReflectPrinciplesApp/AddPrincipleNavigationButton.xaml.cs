/*
 * A tab item that behaves as a button: tapping it plays a click animation on itself and then
 * raises Clicked for subscribers.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Components.ReflectPrinciplesApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddPrincipleNavigationButton : TabItem
	{
		readonly Animation reflectPulisngAnimtion = new Animation();

		public event EventHandler Clicked;

		public AddPrincipleNavigationButton()
		{
			InitializeComponent();

			IsSelectable = false;
        }

		private void OnTapped(object sender, EventArgs e)
		{
			// Not awaited, so Clicked fires immediately instead of after the animation ends.
			AnimationUtils.ButtonClickAnimationAsync(this);

			Clicked?.Invoke(this, e);
		}        
	}
}
