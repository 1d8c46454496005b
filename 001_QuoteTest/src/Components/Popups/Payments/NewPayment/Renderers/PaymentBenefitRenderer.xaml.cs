/*
 * Shows one benefit line by copying the view's binding context, expected to be a string, into a
 * label each time that context changes.
 */
using QuoteTest.Components.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments.NewPayment.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentBenefitRenderer : ContentView
    {
        public PaymentBenefitRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A non-string or null binding context makes the cast yield null, which clears the
            // label instead of throwing.
            BenefitTextLabel.Text = BindingContext as string;
        }
    }
}
