/*
 * A modal popup that takes a list name and creates a principle list from it. The add button is
 * enabled only while the name entry has text, and this is rechecked on every edit. A click awaits
 * the list's creation, then removes the popup. Layout fixes the page to the design width and
 * scales the holders to the real width.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddPrincipleListPopup : PopupPage
	{
		public AddPrincipleListPopup()
		{
			InitializeComponent();
			
			// Sets the button state at construction so it starts disabled while the entry is
			// empty.
			UpdateView();
		}

		private void UpdateView()
		{
			BtnAddList.IsEnabled = !string.IsNullOrEmpty(ListNameEntry.Text);
		}

		public static Task Show()
		{
			return PopupManager.PushModalAsync(new AddPrincipleListPopup(), true);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double scale = ViewUtility.CalculateScaleForWidth(width);

			if (Device.RuntimePlatform == Device.iOS)
			{
				var safeAreaInsets = On<iOS>().SafeAreaInsets();
				var extraWidth = width - ViewUtility.MadeForWidth;
				// For example, a width of 414 with a design width of 375 moves x by 19.5, which
				// centres the fixed-width layout.
				x += extraWidth * 0.5;
				y += safeAreaInsets.Top;
				height -= safeAreaInsets.Bottom + safeAreaInsets.Top;
			}    

			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
			MainHolder.ScaleX = scale;
			ContentHolder.ScaleY = scale;
			BtnAddList.ScaleY = scale;
		}

		public void OnListNameTextChanged(object sender, EventArgs e)
		{
			UpdateView();
		}

		private async void BtnAddList_Clicked( object sender, EventArgs e )
		{
			// Disabling the button first stops a second tap during the await from creating a
			// duplicate list.
			BtnAddList.IsEnabled = false;

			await PrinciplesModel.Instance.CreatePrincipleList(ListNameEntry.Text);

			await PopupManager.RemovePageAsync(this);
		}
	}
}
