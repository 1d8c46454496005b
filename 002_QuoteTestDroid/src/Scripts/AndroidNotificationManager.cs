/*
 * Implements the shared notification interface for Android and registers it with the Xamarin.Forms
 * dependency service through the assembly attribute. The class keeps no state: each method gets
 * the system notification service, the compat wrapper or the application context when it is
 * called. Permission requests do nothing, so callers should use HasEnabledNotifications to learn
 * whether the user has turned notifications off.
 */
using System;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using QuoteTest.Scripts.Utilities.Notifications;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(QuoteTest.Droid.Scripts.AndroidNotificationManager))]

namespace QuoteTest.Droid.Scripts
{
  public class AndroidNotificationManager : INotificationManager
  {
    public AndroidNotificationManager()
    {
    }

    public void CancelAllNotifications()
    {
      // Clears every notification this app has posted that is still showing.
      Android.App.NotificationManager notificationManager = (Android.App.NotificationManager) Android.App.Application.Context.GetSystemService(Context.NotificationService);

      notificationManager.CancelAll();
    }

    public bool HasEnabledNotifications()
    {
      // The compat wrapper reports the user's app-level notification switch.
      NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
      
      bool isEnabled = notificationManager.AreNotificationsEnabled();
      
      return isEnabled;
    }

    public void OpenSettings()
    {
      var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
      // NewTask is required because the activity is started from the application context rather
      // than from an activity.
      intent.AddFlags(ActivityFlags.NewTask);
      // Builds a "package:<name>" URI so Settings opens this app's own details page.
      Android.Net.Uri uri = Android.Net.Uri.FromParts("package", AppInfo.PackageName, null);
      intent.SetData(uri);
      Android.App.Application.Context.StartActivity(intent);
    }

    public void RequestPermisions()
    {
      // Notification permissions are automatically granted in Android
    }
  }
}
