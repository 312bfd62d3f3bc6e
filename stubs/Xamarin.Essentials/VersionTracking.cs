// Stand-in for Xamarin.Essentials.VersionTracking: the versions and builds launched so far, kept in Preferences.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// On its first use in a launch (Track() or any property) it compares AppInfo's version and
    /// build with the history kept in preferences.versiontracking.json, works out the first-launch
    /// flags, then adds the current ones to the history.
    /// </summary>
    public static class VersionTracking
    {
        const string SharedName = "versiontracking";
        const string VersionsKey = "VersionTracking.Versions";
        const string BuildsKey = "VersionTracking.Builds";

        static readonly object sync = new object();
        static bool tracked;
        static bool isFirstLaunchEver;
        static bool isFirstLaunchForCurrentVersion;
        static bool isFirstLaunchForCurrentBuild;
        static List<string> versions;
        static List<string> builds;

        /// <summary>
        /// Forgets this launch's tracking (the data folder or the installed build changed).
        /// </summary>
        internal static void Reset()
        {
            lock (sync)
            {
                tracked = false;
            }
        }

        static void EnsureTracked()
        {
            lock (sync)
            {
                if (tracked)
                    return;

                versions = Read(VersionsKey);
                builds = Read(BuildsKey);

                isFirstLaunchEver = versions.Count == 0 && builds.Count == 0;
                isFirstLaunchForCurrentVersion = !versions.Contains(AppInfo.VersionString);
                isFirstLaunchForCurrentBuild = !builds.Contains(AppInfo.BuildString);

                if (isFirstLaunchForCurrentVersion)
                {
                    versions.Add(AppInfo.VersionString);
                    Preferences.SetString(VersionsKey, string.Join("|", versions), SharedName);
                }
                if (isFirstLaunchForCurrentBuild)
                {
                    builds.Add(AppInfo.BuildString);
                    Preferences.SetString(BuildsKey, string.Join("|", builds), SharedName);
                }

                tracked = true;
            }
        }

        static List<string> Read(string key)
        {
            var text = Preferences.GetString(key, null, SharedName);
            return string.IsNullOrEmpty(text) ? new List<string>() : text.Split('|').ToList();
        }

        static string Previous(List<string> history, string current)
        {
            var idx = history.IndexOf(current);
            return idx > 0 ? history[idx - 1] : null;
        }

        static T Read<T>(Func<T> read)
        {
            EnsureTracked();
            lock (sync)
            {
                return read();
            }
        }

        /// <summary>
        /// Starts tracking for this launch; the properties do it too on first use.
        /// </summary>
        public static void Track() => EnsureTracked();

        public static bool IsFirstLaunchEver => Read(() => isFirstLaunchEver);

        public static bool IsFirstLaunchForCurrentVersion => Read(() => isFirstLaunchForCurrentVersion);

        public static bool IsFirstLaunchForCurrentBuild => Read(() => isFirstLaunchForCurrentBuild);

        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;

        /// <summary>
        /// The version launched before the current one, or null when there was none.
        /// </summary>
        public static string PreviousVersion => Read(() => Previous(versions, AppInfo.VersionString));

        public static string PreviousBuild => Read(() => Previous(builds, AppInfo.BuildString));

        public static string FirstInstalledVersion => Read(() => versions.FirstOrDefault());

        public static string FirstInstalledBuild => Read(() => builds.FirstOrDefault());

        public static IEnumerable<string> VersionHistory => Read(() => versions.ToList());

        public static IEnumerable<string> BuildHistory => Read(() => builds.ToList());
    }
}
