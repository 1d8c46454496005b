using System.IO;
using Android.Graphics;
using QuoteTest.Scripts.Utilities.Image;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace QuoteTest.Droid.Scripts
{
    /// <summary>
    /// Draws the element's native view into a bitmap and gives it back as a PNG image source.
    /// </summary>
    public class AndroidImageService : IImageService
    {
        public ImageSource FromView(VisualElement view)
        {
            var nativeView = Platform.GetRenderer(view).View;
            var bitmap = Bitmap.CreateBitmap(nativeView.Width, nativeView.Height, Bitmap.Config.Argb8888);
            nativeView.Draw(new Canvas(bitmap));

            var bytes = ToPng(bitmap);
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public static byte[] ToPng(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                return stream.ToArray();
            }
        }
    }
}
