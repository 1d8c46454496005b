using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Vision;
using Android.Gms.Vision.Texts;
using Android.Graphics;
using VisionTextRecognizer = Android.Gms.Vision.Texts.TextRecognizer;

namespace QuoteTest.Droid.Scripts
{
    /// <summary>
    /// Reads text from an image with the Play services text recognizer, one line per text block.
    /// </summary>
    public class AndroidTextRecognizer : QuoteTest.Scripts.Utilities.TextRecognizer
    {
        public Task<string> Recognize(byte[] imageBytes)
        {
            var bitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
            var recognizer = new VisionTextRecognizer.Builder(Android.App.Application.Context).Build();

            // The recognizer works only once Play services has its model on the device; until then
            // there is no text.
            if (!recognizer.IsOperational)
            {
                return Task.FromResult<string>(null);
            }

            var blocks = recognizer.Detect(new Frame.Builder().SetBitmap(bitmap).Build());
            var lines = new List<string>();
            for (var i = 0; i < blocks.Size(); i++)
            {
                lines.Add(((TextBlock)blocks.ValueAt(i)).Value);
            }

            return Task.FromResult(lines.Count > 0 ? string.Join("\n", lines) : null);
        }
    }
}
