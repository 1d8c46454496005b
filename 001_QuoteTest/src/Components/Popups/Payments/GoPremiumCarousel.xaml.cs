/*
 * Shows one premium-upgrade reason as a title and description: the binding context's string form
 * is parsed into a GoPremiumReasonCarousel value, and the labels take their text from methods
 * called on that value.
 */
using QuoteTest.Scripts.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoPremiumCarousel : ContentView
    {
        private GoPremiumReasonCarousel data;

        public GoPremiumCarousel()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context leaves the previously shown text in place.
            if (BindingContext == null)
            {
                return;
            }
            // Enum.Parse throws if the string names no member of the enum.
            data = (GoPremiumReasonCarousel)
                System.Enum.Parse(typeof(GoPremiumReasonCarousel), BindingContext.ToString());
            UpdateView();
        }

        private void UpdateView()
        {
            Description.Text = data.GetPopupCarouselDescription();
            Title.Text = data.GetPopupCarouselTitle();
        }
    }
}
