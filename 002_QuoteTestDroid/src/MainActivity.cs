/*
 * Starts the Android app as its only launcher activity. Before the base OnCreate it pins the font
 * scale, registers platform services and starts a push-token request. After that it initializes
 * the popup, dialog, list, animation and image libraries, Forms and Essentials, loads the shared
 * App, styles the status bar, and then sets up notifications, Facebook, payments and pending
 * notification actions. Because single-task launch mode reuses the running activity, later
 * notification taps arrive through OnNewIntent. Permission results go to the permissions plugin,
 * and the back button is handled only through the popup stack.
 */
using System;

using Acr.UserDialogs;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Extensions;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

using FFImageLoading.Forms.Platform;

using Firebase.Iid;

using Lottie.Forms.Droid;

using Plugin.CurrentActivity;
using Plugin.Permissions;

using QuoteTest.Components.Popups;
using QuoteTest.Components.Utilities;
using QuoteTest.Droid.Scripts;
using QuoteTest.Droid.Scripts.LocalNotifications;
using QuoteTest.Droid.Scripts.Payments;
using QuoteTest.Droid.Scripts.UI;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Facebook;

using Rg.Plugins.Popup;

using Sharpnado.HorizontalListView.Droid;

using Xamarin.Essentials;
using Xamarin.Forms;

using AndroidNotificationManager = QuoteTest.Droid.Scripts.LocalNotifications.AndroidNotificationManager;
using FormsApplication = Xamarin.Forms.Application;
using LocalNotificationCenter = QuoteTest.Scripts.Utilities.LocalNotifications.NotificationCenter;

namespace QuoteTest.Droid
{
    /// <summary>
    /// The intent filter lets https links for the declared host open this activity. The listed
    /// configuration changes are handled in place instead of recreating the activity.
    /// </summary>
    [Activity(Label = "LiveBy", Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round",
        Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { global::Android.Content.Intent.ActionView }, AutoVerify = true, DataScheme = "https",
        DataHost = "quotes-app.example", DataPathPattern = "..*",
        Categories = new[]
        {
            global::Android.Content.Intent.CategoryDefault,
            global::Android.Content.Intent.CategoryBrowsable
        })]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        #region - Lifecycle -

        protected override void OnCreate(Bundle bundle)
        {
            // Both layout resources are set before base.OnCreate runs.
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            // fix font scale
            InitFontScale();

            // other dependecies
            InitLocalNotifications();
            // Async void: OnCreate goes on once the first await yields, without waiting for the
            // token, and failures are tracked inside the method.
            InitRemoteNotifications();
            InitOtherDependecies();

            PreventLinkerFromStrippingCommonLocalizationReferences();

            // The builder enables no detections, so the VM policy put in place here reports
            // nothing.
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());
            base.OnCreate(bundle);

            Popup.Init(this);
            // Registered before the Forms and Essentials initialization below, so plugins that ask
            // for the current activity get this instance.
            CrossCurrentActivity.Current.Activity = this;
            UserDialogs.Init(this);

            Sharpnado.HorizontalListView.Droid.SharpnadoInitializer.Initialize(logEnable: false, measureFps: false);
            Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            AnimationViewRenderer.Init();
            CachedImageRenderer.Init(enableFastRenderer: true);

            DependencyService.Register<StatusBarStyleManager>();
            // Runs after every Init call above, because the shared App may use any of those
            // libraries and services as it is built.
            LoadApplication(new App());

            // The light status bar flag exists from API 23, which is why it is set only there; it
            // asks for dark icons. The assignment replaces every other system UI flag.
            if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Translucency is cleared and system bar backgrounds are enabled so that the
                // status bar color set next is actually drawn.
                Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

                /// Android Notch Fix
                Window.SetStatusBarColor(global::Android.Graphics.Color.White);
            }

            var context = Xamarin.Essentials.Platform.AppContext;
            var activity = Xamarin.Essentials.Platform.CurrentActivity;

            // local notifications
            NotificationCenter.NotifyNotificationTapped(Intent);

            // credentials;
            FacebookManager.Init();

            // payment
            DependencyService.Register<AndroidPaymentProvider>();
            // Depends on KeyboardService being registered earlier in InitOtherDependecies; without
            // that registration this call would fail.
            DependencyService.Get<KeyboardService>().Init(this);

            PaymentModel.Instance.Initialize();

            // Runs last, once payments and notification-tap handling are in place.
            LocalNotificationCenter.ProcessAllPendingActions();
        }

        // Creating these calendars keeps their types referenced so the linker keeps them. The
        // instances themselves are thrown away.
        static void PreventLinkerFromStrippingCommonLocalizationReferences()
        {
            new System.Globalization.GregorianCalendar();
            new System.Globalization.PersianCalendar();
            new System.Globalization.UmAlQuraCalendar();
            new System.Globalization.ThaiBuddhistCalendar();
        }

        // Text size is pinned by setting ScaledDensity to FontScale times Density. For example, a
        // density of 2.75 gives sp units a scale of 2.75 whatever the system font size is.
        void InitFontScale()
        {
            Configuration configuration = Resources.Configuration;
            configuration.FontScale = 1f;
            BaseContext.ApplicationContext.CreateConfigurationContext(configuration);

            var metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            metrics.ScaledDensity = configuration.FontScale * metrics.Density;
            BaseContext.Resources.DisplayMetrics.SetTo(metrics);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            // The permissions plugin gets the result first, then the base activity.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        void LogFvDevKey()
        {
            foreach (var signature in PackageManager.GetPackageInfo("com.pelrabex.reflect", PackageInfoFlags.Signatures).Signatures)
            {
                var md = Java.Security.MessageDigest.GetInstance("SHA");
                md.Update(signature.ToByteArray());
                var devkey = Convert.ToBase64String(md.Digest());
                System.Diagnostics.Debug.WriteLine("Development Key Hash : " + devkey);
            }
        }
        #endregion

        #region - LocalNotifications -

        void InitLocalNotifications()
        {
            DependencyService.Register<AndroidNotificationManager>(); // register for DependencyService
            // Runs during OnCreate, before any tap or pending action is processed. The null
            // argument is passed on as given.
            NotificationCenter.CreateNotificationChannel(null); // Create the notification channel
        }

        // In single-task mode, a notification tap while the activity already exists arrives here
        // instead of in OnCreate.
        protected override void OnNewIntent(global::Android.Content.Intent intent)
        {
            NotificationCenter.NotifyNotificationTapped(intent);
            base.OnNewIntent(intent);
        }
        #endregion

        #region - RemoteNotifications -

        async void InitRemoteNotifications()
        {
            try
            {
                var instanceIdResult = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
                // If the result is null, a null token is passed on to UpdateToken.
                var token = instanceIdResult?.Token;

                RemoteNotificationModel.Instance.UpdateToken(token);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to initialize remote notifications!");
            }
        }

        #endregion

        #region - Other Overrides -

        // base.OnBackPressed is never called, so the back button never finishes the activity; only
        // popups react to it. Exceptions are tracked rather than thrown.
        public override void OnBackPressed()
        {
            try
            {
                var topPopup = PopupManager.TopPopup;

                // A popup that refuses to close on the back button ends the handling here, and no
                // popup gets the press.
                if (topPopup is IRPopup rPopup && !rPopup.CloseOnBackButtonPressed())
                    return;
                
                // OnClose and removal from interaction tracking run only when the popup library
                // reports the press as handled and the top popup implements IRPopup.
                if (Popup.SendBackPressed())
                {
                    if (topPopup is IRPopup rPopup2)
                    {
                        rPopup2.OnClose();
                        UserInteractionAnalyticTracking.RemovePopup(topPopup);
                    }
                }

            }
            catch (Exception ex)
            {
                AnalyticsTracker.TrackError(ex, "Failed to close Popup with Back Button");
            }
        }

        #endregion

        #region - Other Dependecies -

        // Only types are registered here; each service is created later, when it is first
        // requested.
        void InitOtherDependecies()
        {
            DependencyService.Register<AndroidImageService>();
            DependencyService.Register<AndroidShareService>();
            DependencyService.Register<AndroidFacebookDependecy>();
            DependencyService.Register<AndroidViewUtility>();
            DependencyService.Register<AndroidCollectionViewDependecy>();
            DependencyService.Register<AndroidTextRecognizer>();
            DependencyService.Register<AndroidScreenshotService>();
            DependencyService.Register<PlatformConfiguration>();
            DependencyService.Register<KeyboardService>();
            DependencyService.Register<AndroidHorizontalListViewDependecy>();
            DependencyService.Register<AndroidAssetHelper>();

        }

        #endregion
    }
}
