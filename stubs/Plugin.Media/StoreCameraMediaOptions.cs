// Stand-in for Plugin.Media.Abstractions' StoreCameraMediaOptions and PhotoSize: how and where a photo is stored.
namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        /// <summary>
        /// A folder under the camera's storage folder; none: the storage folder itself.
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// The file name; the picture's own extension is added when the name has none.
        /// </summary>
        public string Name { get; set; }

        public bool? AllowCropping { get; set; }

        public bool RotateImage { get; set; } = true;

        public bool SaveToAlbum { get; set; }

        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int CompressionQuality { get; set; } = 100;
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }
}
