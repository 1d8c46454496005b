/*
 * Declares Facebook calls for setting a user id, initialisation, foreground handling, event
 * logging with an optional summed value, and item purchases.
 */
using QuoteTest.Scripts.Payments;
namespace QuoteTest.Scripts.Utilities.Facebook
{
    public interface FacebookDependecy
    {
        void SetUserId(long userId);
        void Init();
        void WillEnterForeground();

        void LogEvent(string eventName);
        void LogEvent(string eventName, double valueToSum);

        void BuyItem(PaymentItem paymentItem);
    }
}
