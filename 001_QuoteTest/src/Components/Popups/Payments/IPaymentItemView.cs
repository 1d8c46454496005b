/*
 * A view that displays a payment item exposes it as a settable property.
 */
using QuoteTest.Scripts.Payments;

namespace QuoteTest.Components.Popups.Payments
{
    public interface IPaymentItemView
    {
        PaymentItem Item { set; get; }
    }
}
