// Stand-in for Xamarin.Essentials AppInfo and VersionTracking: this build's fixed version, versions seen kept in a file.
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => "com.example.quotetest";

        public static string VersionString => "1.0";

        public static string BuildString => "1";
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;

        /// <summary>
        /// Keeps versions in a file, where Xamarin.Essentials keeps them in Preferences.
        /// </summary>
        public static void Track()
        {
            string file = AppData.File("versions.txt");
            string entry = CurrentVersion + " " + CurrentBuild;
            if (!File.Exists(file) || !File.ReadAllLines(file).Contains(entry))
                File.AppendAllLines(file, new[] { entry });
        }
    }
}
