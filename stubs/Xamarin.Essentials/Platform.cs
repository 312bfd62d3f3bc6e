// Stand-in for Xamarin.Essentials' Platform: here it only tells where the "phone" keeps its data.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The data folder of this "phone". Preferences and SecureStorage keep their JSON files in it.
    /// The host (or a test) sets it before the app starts; setting another folder makes every store
    /// read its files again from there, and VersionTracking count a new launch.
    /// </summary>
    public static class Platform
    {
        static readonly object sync = new object();
        static string dataFolder;

        /// <summary>
        /// The folder the stores live in. Default: ".hostdata" under the current directory.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                lock (sync)
                {
                    return dataFolder ?? Path.Combine(Directory.GetCurrentDirectory(), ".hostdata");
                }
            }
            set
            {
                lock (sync)
                {
                    dataFolder = value == null ? null : Path.GetFullPath(value);
                }
                Preferences.Reload();
                SecureStorage.Reload();
                VersionTracking.Reset();
            }
        }
    }
}
