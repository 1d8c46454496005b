// Stand-in of the Android host: Context and ContextWrapper.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";

        /// <summary>Activities started through StartActivity that no running activity took (e.g. links, settings).</summary>
        public static List<Intent> StartedActivities { get; } = new List<Intent>();

        /// <summary>Receivers registered at runtime with their filters.</summary>
        public static List<KeyValuePair<BroadcastReceiver, IntentFilter>> RegisteredReceivers { get; } = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>
        {
            { AlarmService, new AlarmManager() },
            { NotificationService, new NotificationManager() },
            { InputMethodService, new Android.Views.InputMethods.InputMethodManager() },
        };

        public virtual string PackageName => "com.quotetest.app";

        public virtual Resources Resources => Resources.System;

        public virtual ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        public virtual Context ApplicationContext => Application.Context;

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual Res.AssetManager Assets { get; } = new Res.AssetManager();

        /// <summary>The app's cache folder, under the app's data folder.</summary>
        public virtual Java.IO.File CacheDir => new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Xamarin.Forms.Forms.DataFolder, "cache")).FullName);

        public virtual Java.Lang.Object GetSystemService(string name) => services.TryGetValue(name, out var service) ? service : null;

        public virtual Context CreateConfigurationContext(Configuration configuration) => this;

        /// <summary>Delivers the intent to a running activity of the intent's class (OnNewIntent), else records it.</summary>
        public virtual void StartActivity(Intent intent)
        {
            var running = Activity.Running.Find(a => intent.Component != null && intent.Component.IsInstanceOfType(a));
            if (running != null)
                running.PerformNewIntent(intent);
            else
            {
                StartedActivities.Add(intent);
                Console.WriteLine($"[activity] {intent.Action} {intent.DataString ?? intent.GetStringExtra(Intent.ExtraText)}");
            }
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            RegisteredReceivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => RegisteredReceivers.RemoveAll(pair => pair.Key == receiver);

        /// <summary>Delivers a broadcast to the receiver class the intent names, or to the registered receivers whose filter has its action.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            if (intent.Component != null)
            {
                ((BroadcastReceiver)Activator.CreateInstance(intent.Component, true)).OnReceive(this, intent);
                return;
            }

            foreach (var pair in RegisteredReceivers.ToArray())
            {
                if (pair.Value.HasAction(intent.Action))
                    pair.Key.OnReceive(this, intent);
            }
        }
    }

    public class ContextWrapper : Context
    {
        public virtual Context BaseContext => this;
    }

    public class ApplicationInfo
    {
        public int Icon { get; set; }
    }
}
