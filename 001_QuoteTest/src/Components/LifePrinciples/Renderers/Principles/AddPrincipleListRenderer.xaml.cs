/*
 * Code-behind for a tappable view whose tap handler awaits the popup for adding a principle or a
 * list; the view holds no state of its own.
 */
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Models.Principles;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.LifePrinciples.Renderers.Principles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddPrincipleListRenderer : ContentView
	{
		public AddPrincipleListRenderer()
		{
			InitializeComponent ();
		}

        private async void OnTapped(object sender, EventArgs e)
        {
            await AddPrincipleOrListPopup.Show();
        }
    }
}
