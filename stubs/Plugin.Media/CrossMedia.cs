// Stand-in for Plugin.Media's CrossMedia: the "phone's" camera, which takes the picture file the host was given.
using System;
using System.Threading;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// Current is the camera. The host gives the next picture with NextPhotoPath (one picture per
    /// TakePhotoAsync) and may switch the camera off with CameraAvailable.
    /// </summary>
    public static class CrossMedia
    {
        static readonly Lazy<IMedia> current = new Lazy<IMedia>(() => new MediaImplementation());
        static string nextPhotoPath;

        public static IMedia Current => current.Value;

        /// <summary>
        /// For the host: the file the next TakePhotoAsync "shoots". Null: the user cancels.
        /// </summary>
        public static string NextPhotoPath
        {
            get => Volatile.Read(ref nextPhotoPath);
            set => Volatile.Write(ref nextPhotoPath, value);
        }

        /// <summary>
        /// For the host: whether the phone has a camera (default true).
        /// </summary>
        public static bool CameraAvailable { get; set; } = true;

        /// <summary>
        /// Where taken pictures are stored (options.Directory and options.Name under it); default
        /// a folder under the system temp folder.
        /// </summary>
        public static string StorageFolder { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Plugin.Media");

        internal static string TakeNextPhotoPath() => Interlocked.Exchange(ref nextPhotoPath, null);
    }
}
