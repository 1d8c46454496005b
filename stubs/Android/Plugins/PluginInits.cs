// Stand-in of the Android host: the plugins' Android parts (Init calls, current activity, permission results, popup back button, list renderer).
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Android.Content.Context context)
        {
        }

        /// <summary>
        /// Gives the back button to the top popup: it closes unless its OnBackButtonPressed keeps it.
        /// True when a popup took the press.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }

            if (!top.SendBackButtonPressed())
                _ = PopupNavigation.Instance.RemovePageAsync(top);
            return true;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Lottie.Forms.Droid
{
    public static class AnimationViewRenderer
    {
        public static void Init()
        {
        }
    }
}

namespace Sharpnado.HorizontalListView.Droid
{
    public static class SharpnadoInitializer
    {
        public static void Initialize(bool logEnable = false, bool measureFps = false)
        {
        }
    }
}

namespace Sharpnado.HorizontalListView.Droid.Renderers.HorizontalList
{
    public class AndroidHorizontalListViewRenderer : Android.Views.ViewGroup
    {
        public AndroidX.RecyclerView.Widget.RecyclerView Control { get; set; }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
