/*
 * Displays one payment option from a PaymentItem binding context and reports taps on it. When the
 * context changes, UpdateView fills in the price, the period and per-month text, and the
 * most-popular badge. Callers switch the highlight with Select and Deselect, which swap dynamic
 * colour resources so theme changes still apply. A tap raises OnTappedCallback with the bound
 * item.
 */
using System;
using QuoteTest.Scripts.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments.NewPayment.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentOptionRenderer : ContentView
    {
        /// <summary>
        /// Raised by OnTapped with this view as sender and the bound PaymentItem, which is null if
        /// the context is another type.
        /// </summary>
        public event EventHandler<PaymentItem> OnTappedCallback;

        public PaymentOptionRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context that is not a PaymentItem leaves the current contents unchanged.
            var bindingContext = BindingContext as PaymentItem;
            if (bindingContext != null)
            {
                UpdateView(bindingContext);
            }
        }

        public void Select()
        {
            var bindingContext = BindingContext as PaymentItem;
            if (bindingContext != null)
            {
                MostPopularHolder.SetDynamicResource(BackgroundColorProperty, bindingContext.IsFavouriteOption ? "ReflectPrimaryVariant" : "ReflectPrimaryColor");
            }

            PriceHolder.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
            PriceLabel.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
            PeriodLabel.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
            PerMonthLabel.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
        }

        public void Deselect()
        {
            // Uses the badge visibility set by UpdateView, so it follows the bound item only after
            // a binding context has been applied.
            MostPopularHolder.SetDynamicResource(BackgroundColorProperty, MostPopularLabel.IsVisible ? "ReflectPrimaryColor" : "DefaultBackgroundColor");
            PriceHolder.SetDynamicResource(BackgroundColorProperty, "DefaultBackgroundColor");
            PriceLabel.SetDynamicResource(Label.TextColorProperty, "ReflectPrimaryVariant");
            PeriodLabel.SetDynamicResource(Label.TextColorProperty, "DefaultTextColor");
            PerMonthLabel.SetDynamicResource(Label.TextColorProperty, "DefaultTextColor");
        }

        private void UpdateView(PaymentItem paymentItem)
        {
            MostPopularLabel.IsVisible = paymentItem.IsFavouriteOption;
            MostPopularHolder.SetDynamicResource(BackgroundColorProperty, MostPopularLabel.IsVisible ? "ReflectPrimaryVariant" : "DefaultBackgroundColor");

            PriceLabel.Text = paymentItem.Price;

            // Reset on each update because a previous item in the third branch may have hidden it.
            PeriodLabel.IsVisible = true;
            if (paymentItem.IsYearly)
            {
                PeriodLabel.Text = "Annual";
                // Rounds up, so a PriceValue of 100 gives 100 / 12 = 8.33, shown as
                // "{CurrencyCode} 9/month".
                var perMonth = (int)Math.Ceiling(paymentItem.PriceValue / 12d);
                PerMonthLabel.Text = $"{paymentItem.CurrencyCode} {perMonth}/month";
            }
            else if (paymentItem.IsMonthly)
            {
                PeriodLabel.Text = "Monthly";
                PerMonthLabel.Text = "per month";
            }
            else
            {
                PeriodLabel.IsVisible = false;
                // Options that are neither yearly nor monthly show no period label, only their
                // Duration text.
                PerMonthLabel.Text = $"per {paymentItem.Duration}";
            }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            OnTappedCallback?.Invoke(this, BindingContext as PaymentItem);
        }
    }
}
