// Stand-in of the Android host: the Facebook SDK's app events (recorded) and Play services' text recognizer (no model, not operational).
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Xamarin.Facebook.AppEvents
{
    public class AppEventsLogger : Java.Lang.Object
    {
        /// <summary>Events logged: name and value to sum (null when none); purchases as "fb_mobile_purchase".</summary>
        public static List<KeyValuePair<string, double?>> Logged { get; } = new List<KeyValuePair<string, double?>>();

        public static string UserID { get; private set; }

        public static bool Activated { get; private set; }

        public static AppEventsLogger NewLogger(Context context) => new AppEventsLogger();

        public static void SetUserID(string userId) => UserID = userId;

        public static void ActivateApp(Android.App.Application application) => Activated = true;

        public void LogEvent(string eventName) => Logged.Add(new KeyValuePair<string, double?>(eventName, null));

        public void LogEvent(string eventName, double valueToSum) => Logged.Add(new KeyValuePair<string, double?>(eventName, valueToSum));

        /// <summary>
        /// Records the amount and drops the currency. The Facebook SDK sends both as a purchase
        /// event.
        /// </summary>
        public void LogPurchase(Java.Math.BigDecimal purchaseAmount, Java.Util.Currency currency) => Logged.Add(new KeyValuePair<string, double?>("fb_mobile_purchase", (double)purchaseAmount.Value));
    }
}

namespace Android.Gms.Vision
{
    public class Frame : Java.Lang.Object
    {
        public Bitmap Bitmap { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly Frame frame = new Frame();

            public Builder SetBitmap(Bitmap bitmap)
            {
                frame.Bitmap = bitmap;
                return this;
            }

            public Frame Build() => frame;
        }
    }
}

namespace Android.Gms.Vision.Texts
{
    public class TextBlock : Java.Lang.Object
    {
        public string Value { get; set; }
    }

    public class TextRecognizer : Java.Lang.Object
    {
        public bool IsOperational => false;

        /// <summary>
        /// Returns an empty array for any frame, where Play services returns the detected text
        /// blocks.
        /// </summary>
        public Android.Util.SparseArray Detect(Frame frame) => new Android.Util.SparseArray();

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
            }

            public TextRecognizer Build() => new TextRecognizer();
        }
    }
}

namespace Android.Util
{
    public class SparseArray : Java.Lang.Object
    {
        readonly List<Java.Lang.Object> values = new List<Java.Lang.Object>();

        public int Size() => values.Count;

        public Java.Lang.Object ValueAt(int index) => values[index];
    }
}
