// Stand-in of the Android host: the app's assets (files in an Assets folder beside the app) and the input method manager.
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>The packaged asset; an asset this build does not package reads as empty.</summary>
        public Stream Open(string fileName)
        {
            var path = Path.Combine(System.AppContext.BaseDirectory, "Assets", fileName);
            return File.Exists(path) ? (Stream)File.OpenRead(path) : new MemoryStream();
        }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>True while a text field has the soft keyboard (the device sets it as it types).</summary>
        public bool IsAcceptingText { get; set; }
    }
}
