/*
 * Declares two calls: one records a PaymentItem purchase and one sends a long user id.
 */
using QuoteTest.Scripts.Payments;

namespace QuoteTest.Scripts.Utilities.Kochava
{
    public interface KochavaDependecy
    {
        void BuyItem(PaymentItem paymentItem);

        void SendIdentityLink(long userId);
    }
}
