using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace meltetix
{
    /// <summary>
    /// Platform hook: removes the app's notifications from the system tray.
    /// </summary>
    public interface INotificationService
    {
        void ClearNotifications();
    }

    /// <summary>
    /// Platform hook: lets the screen rotate, or locks it to portrait.
    /// </summary>
    public interface IDeviceOrientation
    {
        void SetAuto();
        void SetPortrait();
    }

    /// <summary>
    /// Platform hook: the app's folders and files on the phone.
    /// </summary>
    public interface IAppFileSystem
    {
        /// <summary>Creates folder/subFolder when missing.</summary>
        bool CreateAppFolder(EN_APP_FOLDER folder, string subFolder);

        /// <summary>
        /// Deletes the files of folder/subFolder with one of the extensions; with filesToDelete only
        /// those names, and never the files whose name starts with one of prefixesToKeep. Returns
        /// how many were deleted.
        /// </summary>
        int DeleteFolderFiles(EN_APP_FOLDER folder, string subFolder, string[] extensions, string[] filesToDelete, string[] prefixesToKeep);

        /// <summary>Moves the file into folder/subFolder (under its own name when fileName is null); returns the new path.</summary>
        string MoveFile(string sourcePath, EN_APP_FOLDER destinationFolder, string fileName, string destinationSubFolder);

        /// <summary>Writes the stream to folder/subFolder/filename; the outcome holds the path.</summary>
        Task<Outcome<string, Exception>> SaveFileStream(Stream stream, EN_APP_FOLDER folder, string filename, string subFolder);

        Task<Outcome<string, Exception>> SaveFileStream(byte[] data, EN_APP_FOLDER folder, string filename, string subFolder);

        /// <summary>The files of folder/subFolder matching the pattern and one of the extensions, as full paths or as names.</summary>
        List<string> GetFiles(EN_APP_FOLDER folder, string subFolder, string searchPattern, bool fullPath, string[] extensions);

        byte[] GetFileBytes(EN_APP_FOLDER folder, string file, string subFolder);
    }
}
