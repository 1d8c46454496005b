/*
 * Static wrapper that forwards calls to a platform FacebookDependecy. The implementation is
 * resolved from DependencyService on every call, and each call does nothing when none is
 * registered. The private constructor prevents instances; purchases arrive here through
 * AnalyticsTracker.TrackBuyItem.
 */
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Payments;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Facebook
{
    public class FacebookManager
    {
        private FacebookManager()
        {
        }

        /// <summary>
        /// Unlike the cached lookups in the other wrappers, this one resolves the implementation
        /// again on each call.
        /// </summary>
        private static FacebookDependecy Get()
        {
            return DependencyService.Get<FacebookDependecy>();
        }

        public static void SetUserId(long userId)
        {
            Get()?.SetUserId(userId);
        }

        public static void Init()
        {
            Get()?.Init();
        }

        public static void WillEnterForeground()
        {
            Get()?.WillEnterForeground();
        }

        public static void LogEvent(string eventName)
        {
            Get()?.LogEvent(eventName);
        }

        /// <summary>
        /// valueToSum is passed through with the event name unchanged.
        /// </summary>
        public static void LogEvent(string eventName, double valueToSum)
        {
            Get()?.LogEvent(eventName, valueToSum);
        }

        public static void BuyItem(PaymentItem paymentItem)
        {
            Get()?.BuyItem(paymentItem);
        }
    }
}
