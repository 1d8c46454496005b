/*
 * Shows a modal intro popup whose next button runs a caller-supplied action and then closes the
 * popup. Content is laid out at a fixed design width and scaled to the real width.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Ftue
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondHabitIntro
    {
        private readonly Action callback;
        
        public SecondHabitIntro(Action callback)
        {
            InitializeComponent();
            
            this.callback = callback;
        }

        public static Task Show(Action callback)
        {
            return PopupManager.PushModalAsync(new SecondHabitIntro(callback), true);
        }
        
        public override bool CloseOnBackButtonPressed()
        {
            return false;
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                Thickness safeAreaInset = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<iOS>());
                // On iOS, the content moves down by the top inset and loses both insets from its
                // height, so it stays inside the safe area.
                y += safeAreaInset.Top;
                height -= safeAreaInset.Bottom + safeAreaInset.Top;
            }

            // Height is divided by scale so it fills the space once MainHolder is scaled, e.g. 900
            // / 1.5 = 600 laid out, shown at 900.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            MainHolder.Scale = scale;
        }

        private void BtnNext_OnClicked(object sender, EventArgs e)
        {
            // Disabled first so repeated taps while closing cannot invoke the callback twice.
            BtnNext.IsEnabled = false;
            callback?.Invoke();
            Close(true);
        }
    }
}
