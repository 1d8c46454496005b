/*
 * A view that shows a payment item's price, title and duration and, when tapped, raises OnClick
 * and then plays a click animation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using QuoteTest.Scripts.Payments;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Components.Popups.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentItemViewBestOffer : ContentView, IPaymentItemView
    {
        private PaymentItem item;

        public PaymentItemViewBestOffer()
        {
            InitializeComponent();
        }

        public PaymentItem Item
        {
            get => item;
            set
            {
                // The labels are filled only here, so they show the item's values as they were
                // when it was assigned.
                item = value;

                Price.Text = item.Price;
                Title.Text = item.Title;
                Duration.Text = item.Duration;
            }
        }

        public event EventHandler OnClick;

        private void OnTapped(object obj, EventArgs args)
        {
            // With no subscribers the event is null; the handler receives the tap's sender, not
            // this view.
            if(OnClick != null){
                this.OnClick(obj,args);
            }

            AnimationUtils.ButtonClickAnimation(this);
        }
    }
}
