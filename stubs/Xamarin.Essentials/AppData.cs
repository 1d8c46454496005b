// Stand-in for the app's private data folder on the phone: QUOTETEST_DATA, else a folder under the temp dir.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    static class AppData
    {
        public static string File(string name)
        {
            string folder = Environment.GetEnvironmentVariable("QUOTETEST_DATA");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "QuoteTest");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }
    }
}
