/*
 * Static facade that fans analytics calls out to several sinks. A user id goes to the server event
 * tracker, Kochava and App Center; events go to ServerEventTracker; errors go to App Center
 * Crashes; purchases go to Facebook and Kochava. The string-pair SendEvent overloads build a
 * dictionary and pass it to the dictionary overload. TrackError swallows its own exceptions, so it
 * can be called from catch blocks.
 */
using System.Collections.Generic;
using System;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Facebook;
using QuoteTest.Scripts.Utilities.Kochava;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace QuoteTest.Scripts.Utilities.Analytics
{
	public class AnalyticsTracker
	{
		/// <summary>
		/// When false, the one-pair and two-pair SendEvent overloads drop any event whose id is
		/// exactly "Debug". The single-argument and dictionary overloads never check it.
		/// </summary>
		public static bool DebuggEnabled = false;

		public static void SetUserId(long userId) { 
			ServerEventTracker.SetUserId(userId);
			KochavaManager.SendIdentityLink(userId);
			// App Center takes a string user id, so the numeric id is converted.
			AppCenter.SetUserId(userId.ToString());
        }

		// Server event tracker
		public static void SendEvent(string eventId)
        {
			ServerEventTracker.SendEvent(eventId);
		}

		public static void SendEvent(string eventId, string paramName, string value)
        {
			if (!DebuggEnabled && eventId.Equals("Debug"))
			{
				return;
			}
			var parameters = new Dictionary<string, Object>();
			parameters.Add(paramName, value);
			SendEvent(eventId, parameters);
		}

		public static void SendEvent(string eventId, string paramName1, string value1, string paramName2, string value2)
        {
			if (!DebuggEnabled && eventId.Equals("Debug"))
			{
				return;
			}
			var parameters = new Dictionary<string, Object>();
			parameters.Add(paramName1, value1);
			// If paramName1 equals paramName2, this second Add throws ArgumentException.
			parameters.Add(paramName2, value2);
			SendEvent(eventId, parameters);
		}

		public static void SendEvent(string eventId, IDictionary<string, Object> parameters)
        {
			ServerEventTracker.SendEvent(eventId, parameters);
        }

        public static void TrackError(Exception e, string message = null){
            try{
				// Stays null when message is null or empty, so the crash report then carries no
				// extra properties.
				Dictionary<string, string> properties = null;
	            if (!string.IsNullOrEmpty(message)){
		            properties = new Dictionary<string, string>();
		            properties.Add("message", message);
	            }
	            Crashes.TrackError(e, properties);
            }
            catch (Exception){
            }
        }
        
        public static void TrackBuyItem(PaymentItem paymentItem)
        {
	        try
	        {
		        // Facebook is notified first; if it throws, Kochava is skipped and the exception
		        // is reported through TrackError instead.
		        FacebookManager.BuyItem(paymentItem);
		        KochavaManager.BuyItem(paymentItem);
	        }
	        catch (Exception e)
	        {
		        TrackError(e);
	        }
        }
	}
}
