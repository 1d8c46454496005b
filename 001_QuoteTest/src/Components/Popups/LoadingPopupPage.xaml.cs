/*
 * Shows a modal loading popup with an optional message through PopupManager, blocks the back
 * button, and spins the Loader view while it is visible. OnAppearing starts the rotation;
 * OnDisappearing stops it by the same animation name. Layout uses a fixed design width, scaled to
 * the screen.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using QuoteTest.Scripts.Utilities;
using System.Threading.Tasks;

namespace QuoteTest.Components.Popups
{
	public partial class LoadingPopupPage : PopupPage
	{
		Animation rotationAnimation;
		public LoadingPopupPage()
		{
			InitializeComponent();
		}

		public LoadingPopupPage(string message) : this()
		{
			lblText.Text = message;
		}

		protected override bool OnBackButtonPressed ()
        {
			// Returning true consumes the back press, so the user cannot dismiss the popup that
			// way.
			return true;
        }

		public static Task Show(string message){
            return PopupManager.PushModalAsync(new LoadingPopupPage (message), true);
        }

        public static Task Show(LoadingPopupPage loadingPopupPage)
        {
            return PopupManager.PushModalAsync(loadingPopupPage, true);
        }

        protected override void OnAppearing()
        {
			base.OnAppearing();
            rotationAnimation = new Animation(d => Loader.Rotation = d, 0, 360, Easing.Linear);
            // The rotation updates every 16 ms and takes 300 ms per full turn; the repeat callback
            // returns true, so it loops until aborted.
            rotationAnimation.Commit(Loader, "LoaderLoop", 16, 300, Easing.Linear, null, () => true);
		}

		protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (rotationAnimation != null)
            {
                // This name must match the one passed to Commit.
                Loader.AbortAnimation("LoaderLoop");
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scaleFactor = ViewUtility.CalculateScaleForWidth(width);
            if (Device.RuntimePlatform == Device.iOS)
            {
                var safeArea = On<iOS>().SafeAreaInsets();
                // Moves content below the top inset and removes both insets from the usable
                // height.
                y += safeArea.Top;
                height -= safeArea.Bottom + safeArea.Top;
            }
            
            // Children are laid out at MadeForWidth and an unscaled height, then MainHolder is
            // scaled up; with a factor of 2, a height of 800 is laid out as 400 and drawn at 800.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scaleFactor);
            MainHolder.Scale = scaleFactor;
        }
    }
}
