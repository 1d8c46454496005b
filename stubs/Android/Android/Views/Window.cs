// Stand-in of the Android host: Window, WindowManager and Display; calls are accepted and kept.
using Android.Util;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View
        {
            Width = Content.Res.Resources.System.DisplayMetrics.WidthPixels,
            Height = Content.Res.Resources.System.DisplayMetrics.HeightPixels,
        };

        public WindowManagerFlags Flags { get; private set; }

        public Graphics.Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetStatusBarColor(Graphics.Color color) => StatusBarColor = color;
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(Content.Res.Resources.System.DisplayMetrics);
    }

    [System.Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x04000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    [System.Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
    }

    [System.Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LightStatusBar = 0x2000,
    }
}
