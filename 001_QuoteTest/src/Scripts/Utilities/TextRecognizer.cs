/*
 * Asynchronously turns the bytes of an image into recognized text.
 */
using System.Threading.Tasks;

namespace QuoteTest.Scripts.Utilities
{
    public interface TextRecognizer
    {
        Task<string> Recognize(byte[] imageBytes);
    }
}
