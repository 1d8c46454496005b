// Stand-in of Xamarin.Forms.Platform.Android's FormsAppCompatActivity: hosts the Forms Application and
// passes the activity's start, stop and app links on to it.
namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        bool stopped;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Makes the app the current application, sends its start and any link the activity was opened with.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            application.SendStart();
            CheckForAppLink(Intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (stopped)
            {
                stopped = false;
                application?.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            stopped = true;
            application?.SendSleep();
        }

        protected override void OnNewIntent(global::Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        void CheckForAppLink(global::Android.Content.Intent intent)
        {
            if (intent?.Action == global::Android.Content.Intent.ActionView && !string.IsNullOrWhiteSpace(intent.DataString))
                application?.SendOnAppLinkRequestReceived(new System.Uri(intent.DataString));
        }
    }
}
