/*
 * Sends the user to this app's store listing so they can rate it, and registers the class with the
 * Xamarin.Forms dependency service. Rate passes the app's own package name to OpenStoreReviewPage.
 * That method first tries the market scheme, which the store app handles. If building or starting
 * that intent throws, for example because no installed app handles the scheme, it retries with the
 * web listing URL. A failure on the second attempt is caught and ignored.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using QuoteTest.Scripts.Utilities.RateThisApp;

[assembly: Xamarin.Forms.Dependency(typeof(QuoteTest.Droid.Scripts.AndroidRateThisApp))]

//---------------------------------------------------------------------------------------------
namespace QuoteTest.Droid.Scripts
{
  //-------------------------------------------------------------------------------------------
  public class AndroidRateThisApp : RateThisAppDependecy
  {
    //-----------------------------------------------------------------------------------------
    public AndroidRateThisApp()
    {
    }

    //-----------------------------------------------------------------------------------------
    public void Rate()
    {
      this.OpenStoreReviewPage(Xamarin.Essentials.AppInfo.PackageName);
    }

    //-----------------------------------------------------------------------------------------
    public void OpenStoreReviewPage(string appId)
    {
      string uri = "market://details?id=" + appId;

      try
      {
        Intent intent = this.GetRateIntent(uri);

        Android.App.Application.Context.StartActivity(intent);
      }
      catch (Exception e)
      {
        // The web listing opens in any app that can view https links, such as a browser.
        uri = "https://play.google.com/store/apps/details?id=" + appId;

        try
        {
          Intent intent = this.GetRateIntent(uri);
          
          Android.App.Application.Context.StartActivity(intent);
        }
        catch (Exception e3)
        {
        }
      }
    }

    //-----------------------------------------------------------------------------------------
    private Intent GetRateIntent(string url)
    {
      // ActionView with the parsed URI lets the system pick which app handles the link.
      var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));

      // NoHistory keeps the store activity off the back stack once the user leaves it.
      intent.AddFlags(ActivityFlags.NoHistory);
      intent.AddFlags(ActivityFlags.MultipleTask);

      // NewDocument only exists from Lollipop onward, so older versions fall back to
      // ClearWhenTaskReset.
      if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
        intent.AddFlags(ActivityFlags.NewDocument);
      else
        intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
      
      intent.SetFlags(ActivityFlags.ClearTop);
      intent.SetFlags(ActivityFlags.NewTask);
      
      return intent;
    }
  }
}
