/*
 * Whenever the view's binding context changes, it passes the principle wrapper from a
 * PreviewBindingContext to the HabitCompletionChart child and redraws the chart.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.PreviewPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewStatsTab : ContentView
    {
        public PreviewStatsTab()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Refresh();
        }

        public void Refresh()
        {
            // Any other binding context, or null, leaves the chart showing its previous wrapper.
            var bindingContext = BindingContext as PreviewBindingContext;
            if (bindingContext != null)
            {
                // The wrapper is assigned before the chart's Refresh so the redraw uses the new
                // principle.
                HabitCompletionChart.PrincipleWrapper = bindingContext.PrincipleWrapper;
                HabitCompletionChart.Refresh();
            }
        }
    }
}
