/*
 * Hosts a two-tab progress screen: on construction it opens tab 0 for users who registered within
 * the last 48 hours, and tab 1 for everyone else. Tab changes are copied into the switcher, and
 * the newly shown child is notified. Content is laid out at a fixed design width and then scaled
 * to fit.
 */
using System;
using System.ComponentModel;
using QuoteTest.Components.Journal;
using QuoteTest.Components.Journey;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.NavigationPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressView : ContentView, IRTabPage
    {
        /// <summary>
        /// 48 hours in milliseconds (48*60*60*1000 = 172,800,000), added to the registration
        /// timestamp.
        /// </summary>
        private const long JourneyPriorityDuration = 48 * 60 * 60 * 1000;

        public ProgressView()
        {
            InitializeComponent();

            if (LoginModel.Instance.RegistrationTimestamp + JourneyPriorityDuration > TimeUtil.UtcNow())
            {
                TabHost.SelectedIndex = 0;
            }
            else
            {
                TabHost.SelectedIndex = 1;
            }
        }

        public View GetSelectedPage()
        {
            // Relies on TabHost and Switcher sharing indices, which the property-changed handler
            // keeps in sync.
            return Switcher.Children[TabHost.SelectedIndex];
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            // Height is divided by scale so the scaled content still fills the view, e.g. scale
            // 0.5 lays out at double height.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainContent.Scale = scale;
        }

        public void OnSelected()
        {
            var view = Switcher.GetSelectedView();
            view?.TriggerOnSelected();
        }

        private void TabHost_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TabHostView.SelectedIndexProperty.PropertyName.Equals(e.PropertyName))
            {
                // Sync the index first so GetSelectedView returns the newly chosen child.
                Switcher.SelectedIndex = TabHost.SelectedIndex;
                var view = Switcher.GetSelectedView();
                view?.TriggerOnSelected();
            }
        }
    }
}
