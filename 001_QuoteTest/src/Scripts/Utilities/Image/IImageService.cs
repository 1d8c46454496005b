/*
 * Declares a service that turns a Xamarin.Forms VisualElement into an ImageSource.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Image
{
    public interface IImageService
    {
        ImageSource FromView(VisualElement view);
    }
}
