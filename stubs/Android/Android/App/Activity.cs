// Stand-in of the Android host: Activity with its lifecycle, and the Application context.
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        /// <summary>Activities created and not yet destroyed; the newest is last.</summary>
        public static List<Activity> Running { get; } = new List<Activity>();

        public Intent Intent { get; set; } = new Intent("android.intent.action.MAIN");

        public Window Window { get; } = new Window();

        public IWindowManager WindowManager { get; } = new WindowManager();

        public override Context ApplicationContext => Application.Context;

        /// <summary>
        /// The lifecycle bases do nothing here. Android's Activity does its own work in them and
        /// throws SuperNotCalledException when an override skips the base call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>
        /// Empty in this stub, so a subclass calling the base stays open. On Android the base
        /// finishes the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        // The host's calls into the lifecycle (what the Android runtime does for a running app).
        public void PerformCreate(Bundle savedInstanceState)
        {
            Running.Add(this);
            OnCreate(savedInstanceState);
        }

        public void PerformStart() => OnStart();

        public void PerformResume() => OnResume();

        public void PerformPause() => OnPause();

        public void PerformStop() => OnStop();

        public void PerformDestroy()
        {
            OnDestroy();
            Running.Remove(this);
        }

        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    public class Application : ContextWrapper
    {
        public const string NotificationService = Context.NotificationService;

        /// <summary>The application context.</summary>
        public static Context Context { get; } = new Application();
    }
}
