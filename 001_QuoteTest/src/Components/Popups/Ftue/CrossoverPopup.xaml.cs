/*
 * A first-run modal popup that hosts a step carousel and reports when the carousel finishes. Show
 * builds the popup and pushes it through PopupManager. When the carousel raises its finished
 * event, the stored callback runs and then the popup closes itself. Layout fits the content to a
 * fixed design width and scales it to the real screen.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuoteTest.Components.Ftue;
using QuoteTest.Components.Popups.Ftue.CrossoverSteps;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Ftue
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrossoverPopup : RPopup
    {
        private readonly Action callback;

        public CrossoverPopup(Action callback)
        {
            InitializeComponent();
            this.callback = callback;

            CarouselStepsHolder.BindingContext = new FtueData();
            CarouselStepsHolder.Initialize();
        }

        public override bool CloseOnBackButtonPressed()
        {
            return false;
        }

        public static Task Show(Action callback)
        {
            return PopupManager.PushModalAsync(new CrossoverPopup(callback), true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the content starts below the top inset and loses both insets from its
                // height, so 800 tall with insets 44 and 34 leaves 722.
                var safeArea = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                y += safeArea.Top;
                height -= safeArea.Bottom + safeArea.Top;
            }

            // Children are laid out at the design width with the height divided by the scale, so
            // at scale 2 a height of 722 becomes 361. Scaling MainHolder afterwards stretches them
            // back over the real area.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }

        private void CarouselStepsHolder_OnOnFinished(object sender, EventArgs e)
        {
            // The callback, if one was given, runs before the popup closes.
            callback?.Invoke();
            Close(true);
        }
    }
}
