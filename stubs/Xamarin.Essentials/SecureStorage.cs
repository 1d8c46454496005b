// Stand-in for Xamarin.Essentials SecureStorage: each key is a file in the app's data folder.
using System.IO;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        public static bool Remove(string key)
        {
            string file = AppData.File("securestorage." + key);
            if (!File.Exists(file))
                return false;
            File.Delete(file);
            return true;
        }
    }
}
