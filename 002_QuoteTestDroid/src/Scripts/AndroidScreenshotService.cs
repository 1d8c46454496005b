using System.Threading.Tasks;
using Android.Graphics;
using Plugin.CurrentActivity;
using QuoteTest.Scripts.Utilities.Screenshot;

namespace QuoteTest.Droid.Scripts
{
    /// <summary>
    /// Captures the current activity's window as PNG bytes.
    /// </summary>
    public class AndroidScreenshotService : IScreenshotService
    {
        public byte[] Capture()
        {
            return AndroidImageService.ToPng(DrawWindow());
        }

        /// <summary>
        /// A quarter-size copy of the window; stretched back over the screen it reads as blurred.
        /// </summary>
        public Task<byte[]> CaptureBlurred()
        {
            var bitmap = DrawWindow();
            var small = Bitmap.CreateScaledBitmap(bitmap, System.Math.Max(1, bitmap.Width / 4), System.Math.Max(1, bitmap.Height / 4), true);
            return Task.FromResult(AndroidImageService.ToPng(small));
        }

        static Bitmap DrawWindow()
        {
            var rootView = CrossCurrentActivity.Current.Activity.Window.DecorView;
            var bitmap = Bitmap.CreateBitmap(rootView.Width, rootView.Height, Bitmap.Config.Argb8888);
            rootView.Draw(new Canvas(bitmap));
            return bitmap;
        }
    }
}
