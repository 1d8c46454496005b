/*
 * Shows one core value entry by filling its name label and a one-based position number from a
 * CoreValueRegistrationData binding context. The fill runs each time the binding context changes,
 * and Refresh repeats the same update when called directly.
 */
using QuoteTest.Components.Login.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Steps.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoreValuePriorityRenderer : ContentView, IRefreshableRenderer
    {

        public CoreValuePriorityRenderer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// To refresch the renderer 
        /// </summary>
        public void Refresh()
        {
            // Any other context, including null, is ignored, so the last shown values stay on
            // screen.
            if (BindingContext is CoreValueRegistrationData coreValuRegistrationData)
            {
                Update(coreValuRegistrationData);
            }
        }

        /// <summary>
        /// Filling the renderer with data
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Refresh();
        }

        private void Update(CoreValueRegistrationData coreValueRegistrationData)
        {
            CoreValueName.Text = coreValueRegistrationData.CoreValueName;
            // Adds one to the index from FindIndexInCollection, so the item at index 0 shows "1".
            Icon.NumberText = (this.FindIndexInCollection()+1).ToString();
        }
    }
}
