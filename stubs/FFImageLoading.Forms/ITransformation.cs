// Stand-in for FFImageLoading's ITransformation: what CachedImage.Transformations holds.
namespace FFImageLoading.Work
{
    /// <summary>
    /// A change applied to an image's pixels; Key tells two transformations apart.
    /// </summary>
    public interface ITransformation
    {
        string Key { get; }

        /// <summary>
        /// Changes the pixels in place: 4 bytes a pixel, R G B A, rows top to bottom.
        /// </summary>
        void Transform(byte[] rgba, int width, int height);
    }
}
