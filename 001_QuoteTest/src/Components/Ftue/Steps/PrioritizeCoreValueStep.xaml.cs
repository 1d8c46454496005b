/*
 * Lets the user pick one core value from those chosen earlier in onboarding and passes it on as
 * the top-ranked one. Show fills the list from the shared FtueData. Row taps go through a
 * single-selection toggle that keeps one field and the Next button's enabled state in step.
 * BeforeHide writes that field back into the FtueData.
 */
using QuoteTest.Components.Login.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Browser;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrioritizeCoreValueStep : BaseCarouselStep
    {
        /// <summary>
        /// The value currently picked; null means nothing is selected and Next stays disabled.
        /// </summary>
        private CoreValueRegistrationData selectedCoreValue;

        public PrioritizeCoreValueStep()
        {
            InitializeComponent();
            // Runs after InitializeComponent so BtnNext exists; with no selection yet, Next starts
            // disabled.
            UpdateNextButton();
        }

        public override void Show(object context)
        {
            base.Show(context);

            if (context is FtueData data)
            {
                // Clears every item's flag so all rows show unselected when the step appears.
                foreach (var item in data.SelectedCoreValeus)
                {
                    item.IsSelected = false;
                }

                CoreValuesList.ItemsSource = data.SelectedCoreValeus;
            }
        }

        protected override View BtnNextView => BtnNext;

        private void BtnNext_Clicked(object sender, System.EventArgs e)
        {
            Next();
        }

        private void UpdateNextButton()
        {
            BtnNext.IsEnabled = selectedCoreValue != null;
        }

        public override void BeforeHide(object context)
        {
            base.BeforeHide(context);

            if (context is FtueData data)
            {
                // Stores the pick, or null if none was made, in the shared data passed along the
                // carousel.
                data.TopRankedCoreValue = selectedCoreValue;
            }
        }


        private async void OnPrivacyLinkClicked(object sender, System.EventArgs eventArgs)
        {
            var url = SettingsModel.Instance.DynamicSettings.privacyPoliceUrl;
            // The click is tracked only after the browser call has completed.
            await InAppBrowser.OpenUrl(url);
            UserActionTracker.ClickedOnPrivacyPolicy();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, width, height);

            BtnNext.Scale = scale;
        }

        /// <summary>
        /// Keeps at most one selection: tapping the selected row deselects it, and tapping another
        /// first clears the previous pick. For example, with A selected, tapping B turns A off and
        /// B on, and the field becomes B.
        /// </summary>
        private void RegistrationCoreValueRenderer_OnClicked(object sender, CoreValueRegistrationData e)
        {
            if (e.IsSelected)
            {
                e.IsSelected = false;
                selectedCoreValue = null;
            }
            else
            {
                if (selectedCoreValue != null)
                {
                    selectedCoreValue.IsSelected = false;
                }
                e.IsSelected = true;
                selectedCoreValue = e;
            }

            // Renderers are refreshed so the changed flags show on screen.
            CoreValuesList.RefreshRenderers();
            UpdateNextButton();
        }


        private void CoreValuesList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (CoreValuesList.ItemsSource is System.Collections.IList list)
            {
                // Three items give 168; if the list and holder are both 400 high, the list moves
                // down (400 - 168) / 2 = 116.
                var totalSize = 56 * list.Count;
                if (totalSize < CoreValuesList.Height)
                {
                    CoreValuesList.TranslationY = (MainCoreValuesHolder.Height - totalSize) / 2;
                }
            }
            else
            {
                // Without an IList source the offset is reset.
                CoreValuesList.TranslationY = 0;
            }
        }
    }
}
