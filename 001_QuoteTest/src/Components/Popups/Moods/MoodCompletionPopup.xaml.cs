/*
 * Shows a modal popup with a stats-period control, laid out at a fixed design width and then
 * scaled to fit the real width. Once the appearing animation ends, it accepts input, refreshes the
 * stats control and fades in the close button. Tapping the holder or the close button closes it.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Moods
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodCompletionPopup : RPopup
    {
        private const string MoodCompletionKey = "MoodCompletionKey";

        public MoodCompletionPopup()
        {
            InitializeComponent();

            // Hides the expand icon and removes the frame margin so the control sits flush inside
            // the popup.
            StatsPeriodControl.ExpandIcon.IsVisible = false;
            StatsPeriodControl.MainFrame.Margin = new Thickness();
        }

        /// <summary>
        /// Delegates straight to Show with no condition.
        /// </summary>
        public static System.Threading.Tasks.Task ShowIfNeeded()
        {
            return Show();
        }

        public static System.Threading.Tasks.Task Show()
        {
            return PopupManager.PushModalAsync(new MoodCompletionPopup(), true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are measured at the design width, with the height divided by the scale.
            // Scaling the holder by the same factor then maps that layout back onto the actual
            // bounds.
            var scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            MainHolder.Scale = scale;
        }

        private void OnHolderTapped(object sender, System.EventArgs e)
        {
            Close(true);
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
            // Accepts taps only once the appearing animation has finished.
            MainHolder.InputTransparent = false;
            StatsPeriodControl.Refresh(true);
            // Fades the close button to full opacity over 500 ms.
            BtnClose.FadeTo(1, 500);
        }

        private void Close_OnClicked(object sender, System.EventArgs e)
        {
            Close(true);
        }
    }
}
