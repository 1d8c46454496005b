/*
 * Declares sharing of plain text, and of an image with optional text.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Share
{
    public interface IShareService
    {
        void ShareText(string content);
        Task ShareImage(ImageSource image, string text = null);
    }
}
