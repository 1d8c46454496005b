/*
 * Displays the view's binding context, expected to be a string, as the text of a label defined in
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoPremiumContentRenderer : ContentView
    {
        public GoPremiumContentRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context that is not a string throws InvalidCastException, while a null one
            // clears the label.
            lblText.Text = (string)BindingContext;
        }
    }
}
