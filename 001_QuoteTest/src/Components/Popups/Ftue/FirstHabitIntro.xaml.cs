/*
 * Shows a first-run intro popup modally through Show and scales its content to the screen width.
 * Pressing Next disables the button, runs the caller's callback, then closes the popup one second
 * later on the main thread.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace QuoteTest.Components.Popups.Ftue
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstHabitIntro : Utilities.RPopup
    {
        private Action callback;

        public FirstHabitIntro(Action callback)
        {
            InitializeComponent();
            this.callback = callback;
        }

        public static Task Show(Action callback)
        {
            return PopupManager.PushModalAsync(new FirstHabitIntro(callback), true);
        }

        public override bool CloseOnBackButtonPressed()
        {
            return false;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            // On iOS the safe area insets move the origin down and shrink the height, so content
            // stays inside the safe area.
            if (Device.RuntimePlatform == "iOS") {
                Thickness safeArea = Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                y += safeArea.Top;
                height -= safeArea.Bottom;
                height -= safeArea.Top;
            }
            // Children are laid out at the fixed design width with the height divided by scale,
            // then MainHolder is scaled by the same factor; with scale 2 and height 800, layout
            // uses 400.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }

        private void BtnNext_OnClicked(object sender, EventArgs e)
        {
            // Disabling first stops repeated taps from running the callback again during the
            // one-second delay before closing.
            BtnNext.IsEnabled = false;
            callback?.Invoke();
            TaskUtil.InvokeOnMainThread(() => {
                Close(false);
            }, 1000);
        }
    }
}
