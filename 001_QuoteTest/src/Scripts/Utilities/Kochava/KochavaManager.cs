/*
 * Forwards purchase and identity-link calls to a platform KochavaDependecy resolved from
 * DependencyService on each call; nothing happens when none is registered. SendIdentityLink
 * catches failures and reports them through AnalyticsTracker.TrackError. BuyItem lets exceptions
 * reach its caller, and AnalyticsTracker.TrackBuyItem catches them.
 */
using System;
using Xamarin.Forms;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Scripts.Utilities.Kochava
{
	public class KochavaManager
	{
        private static KochavaDependecy Get()
        {
            return DependencyService.Get<KochavaDependecy>();
		}

        public static void BuyItem(PaymentItem paymentItem)
        {
            Get()?.BuyItem(paymentItem);
        }

        public static void SendIdentityLink(long userId)
		{
            try
            {
                Get()?.SendIdentityLink(userId);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to send identity link to Kochava.");
            }
		}
	}
}
