using Java.Math;
using Java.Util;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Facebook;
using Xamarin.Facebook.AppEvents;

namespace QuoteTest.Droid.Scripts
{
    /// <summary>
    /// Facebook app events through the SDK's AppEventsLogger.
    /// </summary>
    public class AndroidFacebookDependecy : FacebookDependecy
    {
        readonly AppEventsLogger logger = AppEventsLogger.NewLogger(Android.App.Application.Context);

        public void SetUserId(long userId)
        {
            AppEventsLogger.SetUserID(userId.ToString());
        }

        public void Init()
        {
            AppEventsLogger.ActivateApp((Android.App.Application)Android.App.Application.Context);
        }

        /// <summary>
        /// Android activates the app once in Init; there is nothing to do on entering the foreground.
        /// </summary>
        public void WillEnterForeground()
        {
        }

        public void LogEvent(string eventName)
        {
            logger.LogEvent(eventName);
        }

        public void LogEvent(string eventName, double valueToSum)
        {
            logger.LogEvent(eventName, valueToSum);
        }

        public void BuyItem(PaymentItem paymentItem)
        {
            logger.LogPurchase(new BigDecimal(paymentItem.PriceValue), Currency.GetInstance(paymentItem.CurrencyCode));
        }
    }
}
