// Stand-in of the Android host: Resources, Configuration, PackageManager and permission enums.
using System.Reflection;
using Android.Util;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
    }

    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        /// <summary>Height of the status bar in dp.</summary>
        public const int StatusBarHeightDp = 24;

        const int StatusBarHeightId = 0x01050071;

        public Configuration Configuration { get; } = new Configuration();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        /// <summary>Looks the id up in the app's generated Resource class (&lt;assembly&gt;.Resource), as in the package's R class.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (defPackage == "android")
                return name == "status_bar_height" && defType == "dimen" ? StatusBarHeightId : 0;

            var nested = char.ToUpperInvariant(defType[0]) + defType.Substring(1);
            foreach (var assembly in global::System.AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.IsDynamic ? null : assembly.GetType(assembly.GetName().Name + ".Resource+" + nested);
                if (type?.GetField(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) is int id)
                    return id;
            }

            return 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            if (id != StatusBarHeightId)
                throw new global::System.ArgumentException("No dimension resource " + id);
            return (int)global::System.Math.Round(StatusBarHeightDp * DisplayMetrics.Density);
        }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo();
    }

    public class PackageInfo : Java.Lang.Object
    {
        public Signature[] Signatures { get; set; } = new Signature[0];
    }

    public class Signature : Java.Lang.Object
    {
        public byte[] ToByteArray() => new byte[0];
    }

    public enum PackageInfoFlags
    {
        Signatures = 64,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [System.Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
        UiMode = 512,
    }

    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }
}
