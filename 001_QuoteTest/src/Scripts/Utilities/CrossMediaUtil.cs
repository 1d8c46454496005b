/*
 * Wraps one-time setup of the media plugin and the image cropper behind a shared instance.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Stormlion.ImageCropper;
using System.Threading.Tasks;

namespace QuoteTest.Scripts.Utilities
{
    public class CrossMediaUtil
    {
        public static CrossMediaUtil Instance = new CrossMediaUtil();
        bool initialized;

        public async Task Initialize()
        {
            if (!initialized)
            {
                // The flag is set before the await, so a second call made while setup is pending
                // returns without waiting for it.
                initialized = true;
                await CrossMedia.Current.Initialize();
            }
        }

        public void InitImageCropper()
        {
            if (ImageCropper.Current == null)
            {
                ImageCropper.Current = new ImageCropper();
            }
        }
    }
}
