using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using QuoteTest.Scripts.Utilities.Share;
using Xamarin.Forms;

namespace QuoteTest.Droid.Scripts
{
    /// <summary>
    /// Shares through an ACTION_SEND intent; an image is first written to the app's cache folder.
    /// </summary>
    public class AndroidShareService : IShareService
    {
        public void ShareText(string content)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, content);
            // Started from the application context, so it needs its own task.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// The image is the stream source ImageService.FromView gives.
        /// </summary>
        public async Task ShareImage(ImageSource image, string text = null)
        {
            var file = new Java.IO.File(Android.App.Application.Context.CacheDir, "share_image.png");
            using (var source = await ((StreamImageSource)image).Stream(CancellationToken.None))
            using (var target = File.Create(file.AbsolutePath))
            {
                await source.CopyToAsync(target);
            }

            var intent = new Intent(Intent.ActionSend);
            intent.SetType("image/png");
            intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.Parse("file://" + file.AbsolutePath));
            if (text != null)
            {
                intent.PutExtra(Intent.ExtraText, text);
            }

            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            Android.App.Application.Context.StartActivity(intent);
        }
    }
}
