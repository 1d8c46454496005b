// Stand-in of FFImageLoading.Forms.CachedImage: an Image that reports Success with the picture's size once its source is set.
using System;
using System.IO;
using FFImageLoading.Args;
using SkiaSharp;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public bool DownsampleToViewSize { get; set; }

        public bool DownsampleUseDipUnits { get; set; }

        public bool FadeAnimationEnabled { get; set; } = true;

        public ImageSource LoadingPlaceholder { get; set; }

        public void ReloadImage()
        {
            Load();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                Load();
        }

        /// <summary>
        /// Loading finishes on the main loop, as a real image load would, so handlers added after the source still hear of it.
        /// </summary>
        private void Load()
        {
            var source = Source;
            if (source == null)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                if (Source != source)
                    return;
                var codec = source is FileImageSource file && File.Exists(file.File) ? SKCodec.Create(file.File) : null;
                // Sources that are not an existing file still raise Success here, with a 1 by 1
                // size, where FFImageLoading decodes the image or raises Error when loading fails.
                var information = new ImageInformation { OriginalWidth = codec?.Info.Width ?? 1, OriginalHeight = codec?.Info.Height ?? 1 };
                codec?.Dispose();
                Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(information));
            });
        }
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation)
            {
                ImageInformation = imageInformation;
            }

            public ImageInformation ImageInformation { get; }
        }
    }
}

namespace FFImageLoading.Args
{
    public class ImageInformation
    {
        public int OriginalWidth { get; set; }

        public int OriginalHeight { get; set; }
    }
}
