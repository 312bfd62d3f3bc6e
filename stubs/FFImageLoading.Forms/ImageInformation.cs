// Stand-in for FFImageLoading.Work's ImageInformation and LoadingResult: what a successful load reports.
namespace FFImageLoading.Work
{
    /// <summary>
    /// The loaded image's address and size, read from its header (PNG, JPEG, GIF, BMP; 0 when the
    /// format is not one of those).
    /// </summary>
    public class ImageInformation
    {
        public string Path { get; internal set; }

        public int OriginalWidth { get; internal set; }

        public int OriginalHeight { get; internal set; }

        public int CurrentWidth { get; internal set; }

        public int CurrentHeight { get; internal set; }
    }

    /// <summary>
    /// Where the image came from.
    /// </summary>
    public enum LoadingResult
    {
        MemoryCache,
        DiskCache,
        Internet
    }
}
