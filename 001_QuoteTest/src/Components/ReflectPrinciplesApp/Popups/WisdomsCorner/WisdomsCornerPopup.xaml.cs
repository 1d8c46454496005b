/*
 * Shows a tabbed modal popup in which the TabHost drives the content: each change of its selected
 * index is copied to Switcher and reported to analytics. Layout renders the content at a fixed
 * design width and scales it to the real width, staying inside the iOS safe area. Show pushes a
 * fresh instance, and closing schedules a deferred cleanup.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.RemindersPopup;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.Popups.WisdomsCorner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WisdomsCornerPopup : RPopup
    {
        #region CONSTRUCTOR

        public WisdomsCornerPopup()
        {
            InitializeComponent();
            // Both start at index 0 so the shown content matches the selected tab before any
            // change event arrives.
            Switcher.SelectedIndex = 0;
            TabHost.SelectedIndex = 0;
        }

        #endregion

        #region METHODS

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == Device.iOS)
            {
                Thickness safeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                // Shifting down by the top inset and shrinking by both insets keeps the content
                // inside the safe area.
                y += safeArea.Top;
                height -= safeArea.Bottom + safeArea.Top;
            }

            // Height is divided by scale because MainHolder is scaled back by it; for example, a
            // scale of 0.5 turns 800 into 1600, which shows as 800.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }
        #endregion

        #region STATIC METHODS

        public static Task Show()
        {
            return PopupManager.PushModalAsync(new WisdomsCornerPopup(), true);
        }

        #endregion

        #region EVENT METHODS

        private async void OnRemindersIconClicked(object sender, EventArgs eventArgs)
        {
            await RemindersPopup.Show();
        }

        private void TabHost_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SelectedIndex changes are handled; every other property change on the tab host
            // is ignored.
            if (TabHostView.SelectedIndexProperty.PropertyName.Equals(e.PropertyName))
            {
                Switcher.SelectedIndex = TabHost.SelectedIndex;
                AnalyticsTracker.SendEvent("WisdomCornerChangedTab", "selectedIndex", TabHost.SelectedIndex.ToString());
            }
        }

        public override void OnClose()
        {
            base.OnClose();
            // The cleanup is queued through TaskUtil with a delay argument, after the base close
            // logic has run.
            TaskUtil.InvokeOnMainThread(GarbageCollectorsUtil.CleanAllOnMainThread, 500);
        }

        #endregion
    }
}
