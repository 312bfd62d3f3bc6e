// Stand-in for FFImageLoading's ImageService: downloads images with HttpClient and keeps them in a memory and a disk cache.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;

namespace FFImageLoading
{
    /// <summary>
    /// LoadUrl starts a chain of settings; the load reads the memory cache, then the disk cache
    /// (a folder under the system temp folder), then the network, as the cache type allows, and
    /// keeps what it downloaded in the caches the cache type names.
    /// </summary>
    public class ImageService
    {
        static readonly Lazy<ImageService> instance = new Lazy<ImageService>(() => new ImageService());
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// This stub keeps the raw downloaded bytes with no size limit and never evicts them;
        /// FFImageLoading's memory cache holds decoded images and drops entries as it fills.
        /// </summary>
        readonly ConcurrentDictionary<string, byte[]> memoryCache = new ConcurrentDictionary<string, byte[]>();

        ImageService()
        {
        }

        public static ImageService Instance => instance.Value;

        /// <summary>
        /// The disk cache folder.
        /// </summary>
        public string DiskCacheFolder { get; set; } = Path.Combine(Path.GetTempPath(), "FFImageLoading.cache");

        public TaskParameter LoadUrl(string url)
        {
            return new TaskParameter(url);
        }

        internal async Task<byte[]> LoadAsync(TaskParameter parameters)
        {
            var url = parameters.Path;
            var cacheType = parameters.CacheType ?? CacheType.All;
            bool useMemory = cacheType == CacheType.Memory || cacheType == CacheType.All;
            bool useDisk = cacheType == CacheType.Disk || cacheType == CacheType.All;
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                    throw new ArgumentException("No URL to load", nameof(url));

                byte[] bytes;
                if (useMemory && memoryCache.TryGetValue(url, out bytes))
                    return Succeeded(parameters, bytes, LoadingResult.MemoryCache);

                var diskPath = Path.Combine(DiskCacheFolder, Hash(url));
                // Files in this stub's disk cache never expire; FFImageLoading treats a cached
                // file older than its configured disk cache duration as missing and downloads it
                // again.
                if (useDisk && File.Exists(diskPath))
                {
                    bytes = await File.ReadAllBytesAsync(diskPath).ConfigureAwait(false);
                    if (useMemory)
                        memoryCache[url] = bytes;
                    return Succeeded(parameters, bytes, LoadingResult.DiskCache);
                }

                bytes = await DownloadAsync(url, parameters.RetryCount, parameters.RetryDelayInMs).ConfigureAwait(false);
                if (useMemory)
                    memoryCache[url] = bytes;
                if (useDisk)
                {
                    Directory.CreateDirectory(DiskCacheFolder);
                    await File.WriteAllBytesAsync(diskPath, bytes).ConfigureAwait(false);
                }
                return Succeeded(parameters, bytes, LoadingResult.Internet);
            }
            catch (Exception ex)
            {
                parameters.OnError?.Invoke(ex);
                throw;
            }
        }

        static byte[] Succeeded(TaskParameter parameters, byte[] bytes, LoadingResult result)
        {
            if (parameters.OnSuccess != null)
            {
                // Here the size comes only from the header bytes, so a format ImageHeader can't
                // read reports 0 by 0; FFImageLoading reports the size of the decoded image.
                var (width, height) = ImageHeader.ReadSize(bytes);
                var info = new ImageInformation
                {
                    Path = parameters.Path,
                    OriginalWidth = width,
                    OriginalHeight = height,
                    CurrentWidth = width,
                    CurrentHeight = height
                };
                parameters.OnSuccess(info, result);
            }
            return bytes;
        }

        static async Task<byte[]> DownloadAsync(string url, int retries, int delayMs)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (var response = await client.GetAsync(url).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    }
                }
                catch (Exception) when (attempt < retries)
                {
                    if (delayMs > 0)
                        await Task.Delay(delayMs).ConfigureAwait(false);
                }
            }
        }

        static string Hash(string url)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(url)));
            }
        }
    }
}
