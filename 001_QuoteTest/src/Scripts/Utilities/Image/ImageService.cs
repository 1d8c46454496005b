/*
 * Gateway to a platform IImageService that renders a VisualElement into an ImageSource. The
 * implementation is resolved through DependencyService on first use and cached.
 */
using QuoteTest.Scripts.Utilities.Browser;
using QuoteTest.Scripts.Utilities.LocalNotifications;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Image
{
    public class ImageService
    {
        private static IImageService imageService;

        private ImageService() { }

        private static IImageService GetImageService()
        {
            if (imageService == null)
            {
                imageService = DependencyService.Get<IImageService>();
            }

            return imageService;
        }

        public static ImageSource FromView(VisualElement view)
        {
            // There is no null guard, so this throws when no IImageService is registered.
            return GetImageService().FromView(view);
        }
    }
}
