// Stand-in for FFImageLoading.Work's TaskParameter: the settings of one image load, chained from ImageService.LoadUrl.
using System;
using FFImageLoading.Cache;

namespace FFImageLoading.Work
{
    /// <summary>
    /// Collects how to load one URL; the load itself runs when a stream is asked for
    /// (AsPNGStreamAsync / AsJPGStreamAsync).
    /// </summary>
    public class TaskParameter
    {
        internal TaskParameter(string url)
        {
            Path = url;
        }

        public string Path { get; }

        public int RetryCount { get; private set; }

        public int RetryDelayInMs { get; private set; }

        /// <summary>
        /// Where the result may be read from and kept; All unless WithCache says otherwise.
        /// </summary>
        public CacheType? CacheType { get; private set; }

        internal Action<Exception> OnError { get; private set; }

        internal Action<ImageInformation, LoadingResult> OnSuccess { get; private set; }

        /// <summary>
        /// After a failed download, tries again retryCount more times, millisecondDelay apart.
        /// </summary>
        public TaskParameter Retry(int retryCount = 0, int millisecondDelay = 0)
        {
            RetryCount = Math.Max(0, retryCount);
            RetryDelayInMs = Math.Max(0, millisecondDelay);
            return this;
        }

        public TaskParameter Error(Action<Exception> action)
        {
            OnError = action;
            return this;
        }

        public TaskParameter Success(Action<ImageInformation, LoadingResult> action)
        {
            OnSuccess = action;
            return this;
        }

        public TaskParameter WithCache(CacheType cacheType)
        {
            CacheType = cacheType;
            return this;
        }
    }
}
