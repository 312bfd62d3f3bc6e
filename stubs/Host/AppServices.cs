// Stands in for the phone platform: the platform side of the interfaces the app asks
// DependencyService for (store, notification tray, screen orientation, the app's folders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace meltetix.Host
{
    /// <summary>Opening the store: the phone shows the store page at the URL.</summary>
    public class HostUpdateApp : IUpdateAppDependency
    {
        public void OpenStore(string url)
        {
            Phone.Say("opened store: " + url);
        }
    }

    /// <summary>The notification tray.</summary>
    public class HostNotificationService : INotificationService
    {
        public void ClearNotifications()
        {
            Phone.Say("notifications cleared");
        }
    }

    /// <summary>Screen rotation: nothing rotates here, the request is only acknowledged.</summary>
    public class HostDeviceOrientation : IDeviceOrientation
    {
        public void SetAuto()
        {
            Phone.Say("orientation: auto ok");
        }

        public void SetPortrait()
        {
            Phone.Say("orientation: portrait ok");
        }
    }

    /// <summary>
    /// The app's folders, real folders: DOCUMENTS is the user's documents folder (the one
    /// Environment.SpecialFolder.MyDocuments gives, which the host points into its data folder),
    /// the others are folders of the data folder.
    /// </summary>
    public class HostAppFileSystem : IAppFileSystem
    {
        readonly string _dataDir;

        public HostAppFileSystem(string dataDir)
        {
            _dataDir = dataDir;
        }

        public string FolderPath(EN_APP_FOLDER folder, string subFolder)
        {
            string root;
            switch (folder)
            {
                case EN_APP_FOLDER.DOCUMENTS:
                    root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    break;
                case EN_APP_FOLDER.EXTERNAL_FILES:
                    root = Path.Combine(_dataDir, "external", "files");
                    break;
                case EN_APP_FOLDER.CACHE:
                    root = Path.Combine(_dataDir, "cache");
                    break;
                default:
                    root = Path.Combine(_dataDir, "external", "cache");
                    break;
            }
            return string.IsNullOrEmpty(subFolder) ? root : Path.Combine(root, subFolder);
        }

        public bool CreateAppFolder(EN_APP_FOLDER folder, string subFolder)
        {
            Directory.CreateDirectory(FolderPath(folder, subFolder));
            return true;
        }

        public int DeleteFolderFiles(EN_APP_FOLDER folder, string subFolder, string[] extensions, string[] filesToDelete, string[] prefixesToKeep)
        {
            var dir = FolderPath(folder, subFolder);
            if (!Directory.Exists(dir))
                return 0;
            int deleted = 0;
            foreach (var file in Directory.GetFiles(dir))
            {
                var name = Path.GetFileName(file);
                if (!HasExtension(name, extensions))
                    continue;
                if (filesToDelete != null && !filesToDelete.Contains(name))
                    continue;
                if (prefixesToKeep != null && prefixesToKeep.Any(p => name.StartsWith(p, StringComparison.Ordinal)))
                    continue;
                File.Delete(file);
                deleted++;
            }
            return deleted;
        }

        public string MoveFile(string sourcePath, EN_APP_FOLDER destinationFolder, string fileName, string destinationSubFolder)
        {
            var dir = FolderPath(destinationFolder, destinationSubFolder);
            Directory.CreateDirectory(dir);
            var destination = Path.Combine(dir, fileName ?? Path.GetFileName(sourcePath));
            File.Move(sourcePath, destination, true);
            return destination;
        }

        public async Task<Outcome<string, Exception>> SaveFileStream(Stream stream, EN_APP_FOLDER folder, string filename, string subFolder)
        {
            try
            {
                var dir = FolderPath(folder, subFolder);
                Directory.CreateDirectory(dir);
                var path = Path.Combine(dir, filename);
                using (var file = File.Create(path))
                {
                    await stream.CopyToAsync(file);
                }
                return new Outcome<string, Exception>(path);
            }
            catch (Exception ex)
            {
                return new Outcome<string, Exception>(ex);
            }
        }

        public async Task<Outcome<string, Exception>> SaveFileStream(byte[] data, EN_APP_FOLDER folder, string filename, string subFolder)
        {
            try
            {
                var dir = FolderPath(folder, subFolder);
                Directory.CreateDirectory(dir);
                var path = Path.Combine(dir, filename);
                await File.WriteAllBytesAsync(path, data);
                return new Outcome<string, Exception>(path);
            }
            catch (Exception ex)
            {
                return new Outcome<string, Exception>(ex);
            }
        }

        public List<string> GetFiles(EN_APP_FOLDER folder, string subFolder, string searchPattern, bool fullPath, string[] extensions)
        {
            var dir = FolderPath(folder, subFolder);
            if (!Directory.Exists(dir))
                return new List<string>();
            return Directory.GetFiles(dir, string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern)
                .Where(f => HasExtension(f, extensions))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => fullPath ? f : Path.GetFileName(f))
                .ToList();
        }

        public byte[] GetFileBytes(EN_APP_FOLDER folder, string file, string subFolder)
        {
            var path = Path.Combine(FolderPath(folder, subFolder), file);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        static bool HasExtension(string name, string[] extensions)
        {
            return extensions == null || extensions.Length == 0 ||
                extensions.Any(e => name.EndsWith(e, StringComparison.OrdinalIgnoreCase));
        }
    }
}
