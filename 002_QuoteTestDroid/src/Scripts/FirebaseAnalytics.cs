/*
 * Forwards analytics events to Firebase Analytics. The two shorter overloads both feed into the
 * dictionary overload. The one-argument overload passes null parameters, and the three-argument
 * overload wraps its single pair in a new dictionary. The dictionary overload gets the Firebase
 * instance from the application context on each call. It then copies the string pairs into an
 * Android Bundle before logging.
 */
using System.Collections.Generic;
using Android.OS;
using Firebase.Analytics;
using QuoteTest.Scripts.Utilities.Analytics;

//---------------------------------------------------------------------------------------------
namespace QuoteTest.Droid.Scripts
{
  //-------------------------------------------------------------------------------------------
  public class FirebaseAnalytics : IAnalyticsImpl
  {
    //-----------------------------------------------------------------------------------------
    public FirebaseAnalytics()
    {
    }

    //-----------------------------------------------------------------------------------------
    public void SendEvent(string eventId)
    {
      this.SendEvent(eventId, null);
    }

    //-----------------------------------------------------------------------------------------
    public void SendEvent(string eventId, string paramName, string value)
    {
      // A null paramName makes the dictionary initializer throw ArgumentNullException before
      // anything is logged.
      this.SendEvent(eventId, new Dictionary<string, string>()
      {
        {paramName, value}
      });
    }

    //-----------------------------------------------------------------------------------------
    public void SendEvent(string eventId, IDictionary<string, string> parameters)
    {
      Firebase.Analytics.FirebaseAnalytics firebaseAnalytics =
        Firebase.Analytics.FirebaseAnalytics.GetInstance(Android.App.Application.Context);

      // With no parameters, the event is logged without a bundle.
      if (null == parameters)
      {
        firebaseAnalytics.LogEvent(eventId, null);

        return;
      }

      Bundle bundle = new Bundle();

      // Every value is stored as a string. An empty dictionary produces an empty bundle, which is
      // still sent.
      foreach (KeyValuePair<string, string> pair in parameters)
      {
        bundle.PutString(pair.Key, pair.Value);
      }

      firebaseAnalytics.LogEvent(eventId, bundle);
    }
  }
}
