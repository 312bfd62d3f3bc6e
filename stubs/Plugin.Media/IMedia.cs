// Stand-in for Plugin.Media.Abstractions' IMedia: what the app asks the camera.
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsPickPhotoSupported { get; }

        /// <summary>
        /// The picture taken, or null when the user cancelled.
        /// </summary>
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}
