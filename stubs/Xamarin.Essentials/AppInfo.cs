// Stand-in for Xamarin.Essentials.AppInfo: the version and build of the app as the host installed it.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Version "1.0.0" and build "1" unless the host sets others. Changing either counts as
    /// installing another build: VersionTracking tracks again on its next use.
    /// </summary>
    public static class AppInfo
    {
        static string versionString = "1.0.0";
        static string buildString = "1";

        public static string VersionString
        {
            get => versionString;
            set
            {
                versionString = value;
                VersionTracking.Reset();
            }
        }

        public static string BuildString
        {
            get => buildString;
            set
            {
                buildString = value;
                VersionTracking.Reset();
            }
        }
    }
}
