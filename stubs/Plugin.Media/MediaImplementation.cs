// Stand-in for Plugin.Media's camera implementation: copies the host's picture file to where the options say.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// Taking a photo copies CrossMedia.NextPhotoPath to StorageFolder/Directory/Name. The bytes
    /// are copied as they are: no codec is available here, so PhotoSize, CompressionQuality,
    /// RotateImage and AllowCropping do not change the picture.
    /// </summary>
    class MediaImplementation : IMedia
    {
        public bool IsCameraAvailable => CrossMedia.CameraAvailable;

        public bool IsPickPhotoSupported => true;

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (!IsCameraAvailable)
                throw new NotSupportedException("No camera available");
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            var source = CrossMedia.TakeNextPhotoPath();
            if (string.IsNullOrEmpty(source))
                return null;
            if (!File.Exists(source))
                throw new FileNotFoundException("The picture file given to the camera does not exist", source);

            var sourceExtension = Path.GetExtension(source);
            if (string.IsNullOrEmpty(sourceExtension))
                sourceExtension = ".jpg";

            var name = Path.GetFileName(options.Name ?? "");
            if (string.IsNullOrWhiteSpace(name))
                name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(Path.GetExtension(name)))
                name += sourceExtension.ToLowerInvariant();

            var folder = string.IsNullOrWhiteSpace(options.Directory)
                ? CrossMedia.StorageFolder
                : Path.Combine(CrossMedia.StorageFolder, options.Directory);
            Directory.CreateDirectory(folder);

            // An existing file of that name is kept; the new picture gets _1, _2, ... before the extension.
            var target = Path.Combine(folder, name);
            var stem = Path.GetFileNameWithoutExtension(name);
            var extension = Path.GetExtension(name);
            for (int n = 1; File.Exists(target); n++)
                target = Path.Combine(folder, stem + "_" + n + extension);

            using (var input = File.OpenRead(source))
            using (var output = new FileStream(target, FileMode.CreateNew, FileAccess.Write))
            {
                await input.CopyToAsync(output);
            }

            return new MediaFile(target);
        }
    }
}
