// Stand-in of FFImageLoading.ImageService and FFImageLoading.Cache.CacheType: images are read straight from their source, so there is no cache to fill or drop.
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType, bool removeSimilar = false)
        {
            return Task.CompletedTask;
        }

        public TaskParameter LoadCompiledResource(string resource)
        {
            return new TaskParameter();
        }
    }

    public class TaskParameter
    {
        public Task PreloadAsync()
        {
            return Task.CompletedTask;
        }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All
    }
}
