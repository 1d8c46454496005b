/*
 * Shows one payment item's price, title and duration in a Xamarin.Forms view; a tap raises OnClick
 * and then plays a click animation on the view.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentItemView : ContentView, IPaymentItemView
    {
        private PaymentItem item;

        public PaymentItemView()
        {
            InitializeComponent();
        }

        public PaymentItem Item
        {
            get => item;
            set
            {
                item = value;
                // The labels are filled only when Item is assigned, so later edits to the same
                // item's properties do not show.
                Price.Text = item.Price;
                Title.Text = item.Title;
                Duration.Text = item.Duration;
            }
        }


        public event EventHandler OnClick;

        private void OnTapped(object obj, EventArgs args)
        {
            // Handlers run before the animation and receive the tapped object as sender, not this
            // view.
            OnClick?.Invoke(obj, args);

            QuoteTest.Components.Utilities.AnimationUtils.ButtonClickAnimation(this);
        }
    }
}
