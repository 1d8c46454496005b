// Stand-in of the Android host: Intent, IntentFilter, BroadcastReceiver and ActivityFlags.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent()
        {
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>The class the intent is addressed to (activity or receiver).</summary>
        public Type Component { get; set; }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public ActivityFlags Flags { get; set; }

        /// <summary>MIME type of the data.</summary>
        public string Type { get; set; }

        /// <summary>Null until an extra is put, as on Android.</summary>
        public Bundle Extras { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri uri)
        {
            Data = uri;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (Extras ?? (Extras = new Bundle())).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            (Extras ?? (Extras = new Bundle())).PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            (Extras ?? (Extras = new Bundle())).Values[name] = value;
            return this;
        }

        public bool HasExtra(string name) => Extras != null && Extras.ContainsKey(name);

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);

        /// <summary>Intent matching as PendingIntent uses it: action, data and class, not extras.</summary>
        public bool FilterEquals(Intent other) => other != null && Action == other.Action && Component == other.Component && DataString == other.DataString;
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public void AddAction(string action) => actions.Add(action);

        public bool HasAction(string action) => actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        NoHistory = 0x40000000,
        MultipleTask = 0x08000000,
        NewDocument = 0x00080000,
        ClearWhenTaskReset = 0x00080000,
        GrantReadUriPermission = 0x00000001,
    }
}
