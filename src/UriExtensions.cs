using System;

namespace meltetix
{
    public static class UriExtensions
    {
        /// <summary>
        /// Adds a resource path (with its query) to the base address, keeping the base's own
        /// path: "http://host/ims" and "/api/web/v1/login" give "http://host/ims/api/web/v1/login".
        /// An empty path gives the base address itself.
        /// </summary>
        public static Uri Append(this Uri uri, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return uri;
            }
            return new Uri(uri.AbsoluteUri.TrimEnd('/') + "/" + path.TrimStart('/'));
        }
    }
}
