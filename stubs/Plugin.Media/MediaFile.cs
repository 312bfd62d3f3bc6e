// Stand-in for Plugin.Media.Abstractions' MediaFile: a picture the camera stored.
namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The full path of the stored picture.
        /// </summary>
        public string Path { get; }
    }
}
