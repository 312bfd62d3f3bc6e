/*
 * Keeps per-transport-detail files, such as photos, signatures, text notes and the _ddt and _media
 * files, in a MEDIA subfolder of the documents area. Every file belonging to a detail has a name
 * that starts with the detail id and an underscore. Most file work is delegated to a platform
 * IAppFileSystem obtained through DependencyService, while notes and file counts use System.IO
 * directly against MediaFolder. Instance creates the object and the folder on first access, so
 * callers go through Instance before the folder is relied on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Work;
using Xamarin.Essentials;
using Xamarin.Forms;

/// <summary>
/// enum app folder
/// </summary>
public enum EN_APP_FOLDER { DOCUMENTS, EXTERNAL_FILES, CACHE, EXTERNAL_CACHE }


namespace meltetix
{
    /// <summary>
    /// classe to manage medias
    /// </summary>
    public class MediaServiceManager
    {
        private static MediaServiceManager instance;
        public const EN_APP_FOLDER LOCAL_MEDIA_FOLDER = EN_APP_FOLDER.DOCUMENTS;
        public const string LOCAL_MEDIA_SUBFOLDER = "MEDIA";
        public static string MediaBasePath;
        public static readonly string GoogleDocvViewerUrl = "http://docs.google.com/viewer?url=";


        /// <summary>
        /// Built from MyDocuments plus "MEDIA", independently of the LOCAL_MEDIA_FOLDER constant,
        /// so it must name the same place as the DOCUMENTS folder used by IAppFileSystem.
        /// </summary>
        public static string MediaFolder { get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), LOCAL_MEDIA_SUBFOLDER); }

        /// <summary>
        /// Example: FilePath("42_note.txt") gives MediaFolder combined with "42_note.txt", which is
        /// where SaveFile and GetNote meet.
        /// </summary>
        public static string FilePath(string filename, string subfolder = LOCAL_MEDIA_SUBFOLDER)
        {
            string doc = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            return Path.Combine(MediaFolder, filename);
        }

        /// <summary>
        /// se true è connesso
        /// </summary>
        bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;


        /// <summary>
        /// classe private
        /// </summary>

        MediaServiceManager()
        { }

        async Task<Stream> LoadRemoteStream(string url)
        {
            // A null or empty url returns null without starting any load.
            if (string.IsNullOrEmpty(url))
                return null;

            // FFImageLoading retries the download up to 3 times, 1000 ms apart, keeps the image in
            // the memory cache only, and its error callback swallows failures.
            var task = FFImageLoading.ImageService.Instance
                .LoadUrl(url)
                .Retry(3, 1000)
                .Error((ero) => { })
                .Success((imageInfo, loadingResult) =>
                {
                    var imageHeight = imageInfo.OriginalHeight;
                    var imageWidth = imageInfo.OriginalWidth;
                })
                .WithCache(FFImageLoading.Cache.CacheType.Memory);


            // The check ignores case, so "photo.PNG" is returned as PNG, while "photo.jpeg" or a
            // URL with a query string after ".png" is re-encoded as JPEG at quality 80.
            if (url.ToLower().EndsWith(".png"))
                return await task.AsPNGStreamAsync();

            return await task.AsJPGStreamAsync(quality: 80);
        }


        /// <summary>
        /// cancella tutti i media
        /// </summary>
        public void DeleteAllMedias()
        {
            // Only files with the three image extensions are targeted, so "_note.txt" files fall
            // outside this call.
            Xamarin.Forms.DependencyService.Get<IAppFileSystem>().DeleteFolderFiles(LOCAL_MEDIA_FOLDER, LOCAL_MEDIA_SUBFOLDER, new string[] { ".jpg", ".png", ".jpeg" }, null, null);
        }

        /// <summary>
        /// singleton istance
        /// </summary>
        public static MediaServiceManager Instance
        {
            get
            {
                // The first access also asks the platform file system to create the
                // DOCUMENTS/MEDIA folder, before any save or lookup runs.
                if (instance == null)
                {
                    instance = new MediaServiceManager();
                    MediaBasePath = "TODO";
                    DependencyService.Get<IAppFileSystem>().CreateAppFolder(LOCAL_MEDIA_FOLDER, LOCAL_MEDIA_SUBFOLDER);
                }

                return instance;
            }
        }

        #region FIle delle Attività

        /// <summary>
        /// Example: detail 42 gives "42_media" followed by a new GUID, so repeated calls never
        /// collide and the name matches GetMedias' "42_media*" pattern and the "42_" prefix kept by
        /// DeleteMedias.
        /// </summary>
        public string GetNewTDMediaFileName(int idTransportDetail)
        {
            return idTransportDetail.ToString() + "_media" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Same shape with "_ddt"; such files are not found by GetMedias but are counted by
        /// GetNumberOfMedias because they share the "&lt;id&gt;_" prefix.
        /// </summary>
        public string GetNewTDDdtFileName(int idTransportDetail)
        {
            return idTransportDetail.ToString() + "_ddt" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// salva medias
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destinationFolder"></param>
        ///  <param name="destinationSubFolder"></param>
        /// <returns></returns>
        public string SaveMedia(string sourcePath, EN_APP_FOLDER destinationFolder = LOCAL_MEDIA_FOLDER, string destinationSubFolder = LOCAL_MEDIA_SUBFOLDER)
        {
            // Moves rather than copies the source file, so sourcePath no longer holds it
            // afterwards; the returned string comes straight from MoveFile.
            return Xamarin.Forms.DependencyService.Get<IAppFileSystem>().MoveFile(sourcePath, destinationFolder, null, destinationSubFolder);
        }

        /// <summary>
        /// save media
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="destinationFolder"></param>
        /// <param name="filename"></param>
        /// <param name="destinationSubFolder"></param>
        /// <returns></returns>
        public async Task<Outcome<string, Exception>> SaveMedia(Stream stream, string filename, EN_APP_FOLDER destinationFolder = LOCAL_MEDIA_FOLDER, string destinationSubFolder = LOCAL_MEDIA_SUBFOLDER)
        {
            // Stream overload; the platform file system does the writing and builds the Outcome.
            return await Xamarin.Forms.DependencyService.Get<IAppFileSystem>().SaveFileStream(stream, destinationFolder, filename, destinationSubFolder);
        }

        /// <summary>
        /// save media stream
        /// </summary>
        /// <param name="streamArray"></param>
        /// <param name="destinationFolder"></param>
        /// <param name="filename"></param>
        /// <param name="destinationSubFolder"></param>
        /// <returns></returns>
        public async Task<Outcome<string, Exception>> SaveMedia(byte[] streamArray, string filename, EN_APP_FOLDER destinationFolder = LOCAL_MEDIA_FOLDER, string destinationSubFolder = LOCAL_MEDIA_SUBFOLDER)
        {
            // Byte-array overload of the same save, for data already held in memory.
            return await Xamarin.Forms.DependencyService.Get<IAppFileSystem>().SaveFileStream(streamArray, destinationFolder, filename, destinationSubFolder);
        }

        /// <summary>
        /// salva un file di testo
        /// </summary>
        /// <param name="content"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool SaveFile(string content, string filename)
        {
            try
            {

                // An empty filename or empty content returns false with nothing written, so an
                // empty note leaves an existing note file untouched.
                if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(content))
                {
                    return false;
                }

                // WriteAllText replaces any existing file, so saving a note twice keeps only the
                // latest text.
                File.WriteAllText(FilePath(filename), content);
                return true;
            }
            catch (Exception e)
            {
                // IO failures are reported through TrackError and turned into false instead of
                // propagating.
                App.TrackError(e, "SaveFile");
                return false;
            }
        }

        /// <summary>
        /// get media
        /// </summary>
        /// <param name="idTransportDetail"></param>
        /// <returns></returns>
        public List<string> GetMedias(int idTransportDetail)
        {
            // Example: detail 42 searches "42_media*" limited to .jpg, .png and .jpeg files in
            // DOCUMENTS/MEDIA.
            return Xamarin.Forms.DependencyService.Get<IAppFileSystem>().GetFiles(EN_APP_FOLDER.DOCUMENTS, MediaServiceManager.LOCAL_MEDIA_SUBFOLDER, idTransportDetail.ToString() + "_media*", true, new string[] { ".jpg", ".png", ".jpeg" });
        }

        /// <summary>
        /// get signature 
        /// </summary>
        /// <param name="idTransportDetail"></param>
        /// <returns></returns>
        public byte[] GetSignature(int idTransportDetail)
        {
            // Only .jpg files named "<id>_sign*" are looked for.
            List<string> files = Xamarin.Forms.DependencyService.Get<IAppFileSystem>().GetFiles(EN_APP_FOLDER.DOCUMENTS, MediaServiceManager.LOCAL_MEDIA_SUBFOLDER, idTransportDetail.ToString() + "_sign*", false, new string[] { ".jpg" });

            // When several signature files match, only the first one returned is read.
            if (files != null && files.Count > 0)
            {
                return Xamarin.Forms.DependencyService.Get<IAppFileSystem>().GetFileBytes(EN_APP_FOLDER.DOCUMENTS, files[0], MediaServiceManager.LOCAL_MEDIA_SUBFOLDER);
            }

            // Null tells the caller the detail has no signature yet.
            return null;
        }

        /// <summary>
        /// ritorna la nota
        /// </summary>
        /// <param name="idTransportDetail"></param>
        /// <returns></returns>
        public string GetNote(int idTransportDetail)
        {
            // Example: detail 42 reads "42_note.txt" from MediaFolder, the same name SaveFile must
            // be given for the note.
            var path = FilePath(idTransportDetail.ToString() + "_note.txt");
            if (File.Exists(path))
                return File.ReadAllText(path);

            // A missing note comes back as an empty string, the same value a caller would see for
            // an empty note.
            return "";
        }

        /// <summary>
        /// ritorna il numero di media
        /// </summary>
        /// <param name="idTransportDetail"></param>
        /// <returns></returns>
        public int GetNumberOfMedias(int idTransportDetail)
        {
            // Counts every file kind sharing the prefix: for detail 42, "42_*.*" matches photos,
            // signatures, _ddt files and "42_note.txt" alike.
            string[] files = Directory.GetFiles(MediaFolder, idTransportDetail.ToString() + "_*.*");

            if (files == null)
            {
                return 0;
            }
            else
            {
                return files.Length;
            }
        }


        /// <summary>
        /// cancella tutti i media tranne quelli specificati con la lista
        /// </summary>
        /// <param name="idTransportDetailListToKeep"></param>
        public int DeleteMedias(IEnumerable<int> idTransportDetailListToKeep)
        {
            try
            {
                // A null or empty keep-list returns 0 and deletes nothing, so an empty list never
                // clears the whole folder.
                if (idTransportDetailListToKeep == null || idTransportDetailListToKeep.Count() == 0)
                    return 0;

                // Example: ids [7, 12] give prefixes "7_" and "12_"; the trailing underscore stops
                // "7_" from also protecting files of detail 70.
                string[] fileToKeep = idTransportDetailListToKeep.Select(id => id.ToString() + "_").ToArray();

                // Only image files are candidates, and the int returned by DeleteFolderFiles is
                // passed straight back.
                return DependencyService.Get<IAppFileSystem>().DeleteFolderFiles(EN_APP_FOLDER.DOCUMENTS, MediaServiceManager.LOCAL_MEDIA_SUBFOLDER, new string[] { ".jpg", ".png", ".jpeg" }, null, fileToKeep);
            }
            catch (Exception)
            {
                // -1 marks a failure, kept apart from the 0 returned for an empty keep-list.
                return -1;
            }
        }
        #endregion File delle attività
    }
}
