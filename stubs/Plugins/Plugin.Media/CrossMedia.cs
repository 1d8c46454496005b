// Stand-in for Plugin.Media: the device has neither camera nor photo gallery.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        /// <summary>
        /// Always false in this stub, whereas the plugin checks whether the device has a usable
        /// camera.
        /// </summary>
        public bool IsCameraAvailable => false;

        public bool IsPickPhotoSupported => false;

        public Task Initialize() => Task.CompletedTask;

        /// <summary>
        /// Always resolves to null and ignores the options. The plugin gives null only when the
        /// user cancels.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);

        public Task<MediaFile> PickPhotoAsync() => Task.FromResult<MediaFile>(null);
    }
}

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public bool AllowCropping { get; set; }

        public bool SaveMetaData { get; set; }
    }

    public class MediaFile
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => streamGetter();
    }

    public class MediaPermissionException : Exception
    {
    }
}
