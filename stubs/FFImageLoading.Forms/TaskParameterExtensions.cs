// Stand-in for FFImageLoading's stream extensions on TaskParameter. No image codec is available here, so
// both return the downloaded bytes as they are: AsPNGStreamAsync does not convert a non-PNG image to PNG,
// and AsJPGStreamAsync neither re-encodes nor applies the quality.
using System.IO;
using System.Threading.Tasks;

namespace FFImageLoading.Work
{
    public static class TaskParameterExtensions
    {
        /// <summary>
        /// Loads the image (cache, then network with the retries) and gives its bytes as they were
        /// downloaded. A failed load calls Error and then throws.
        /// </summary>
        public static async Task<Stream> AsPNGStreamAsync(this TaskParameter parameters)
        {
            var bytes = await ImageService.Instance.LoadAsync(parameters).ConfigureAwait(false);
            return new MemoryStream(bytes, false);
        }

        /// <summary>
        /// As AsPNGStreamAsync; quality is accepted but the bytes are not re-encoded.
        /// </summary>
        public static async Task<Stream> AsJPGStreamAsync(this TaskParameter parameters, int quality = 90)
        {
            var bytes = await ImageService.Instance.LoadAsync(parameters).ConfigureAwait(false);
            return new MemoryStream(bytes, false);
        }
    }
}
