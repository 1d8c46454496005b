/*
 * Declares a synchronous capture and an asynchronous blurred capture, both returning bytes.
 */
using System.Threading.Tasks;

namespace QuoteTest.Scripts.Utilities.Screenshot
{
    public interface IScreenshotService
    {
        byte[] Capture();
        Task<byte[]> CaptureBlurred();
    }
}
