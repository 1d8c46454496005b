// Stand-in for Stormlion.ImageCropper: the user keeps the whole image, so Show hands the path straight to Success.
using System;
using Xamarin.Forms;

namespace Stormlion.ImageCropper
{
    public class ImageCropper
    {
        public static ImageCropper Current { get; set; }

        public string SelectSourceTitle { get; set; }

        public Action<string> Success { get; set; }

        public Action Faiure { get; set; }

        public void Show(Page page, string imagePath)
        {
            Success?.Invoke(imagePath);
        }
    }
}
