// Stand-in for Xamarin.Essentials.Connectivity: the network state the host was told (Internet over WiFi by default).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The network as the host sets it with SetState; a change raises ConnectivityChanged on the
    /// caller's thread.
    /// </summary>
    public static class Connectivity
    {
        static readonly object sync = new object();
        static NetworkAccess access = NetworkAccess.Internet;
        static ConnectionProfile[] profiles = { ConnectionProfile.WiFi };

        public static NetworkAccess NetworkAccess
        {
            get
            {
                lock (sync)
                {
                    return access;
                }
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                lock (sync)
                {
                    return profiles.ToArray();
                }
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// For the host: the new network state ("net on" = Internet, WiFi; "net off" = None, no
        /// profile). Raises ConnectivityChanged when something changed.
        /// </summary>
        public static void SetState(NetworkAccess networkAccess, params ConnectionProfile[] connectionProfiles)
        {
            var newProfiles = connectionProfiles ?? new ConnectionProfile[0];
            bool changed;
            lock (sync)
            {
                changed = access != networkAccess || !profiles.SequenceEqual(newProfiles);
                access = networkAccess;
                profiles = newProfiles.ToArray();
            }
            if (changed)
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(networkAccess, newProfiles.ToArray()));
        }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }

        public override string ToString() => $"{nameof(NetworkAccess)}: {NetworkAccess}, {nameof(ConnectionProfiles)}: [{string.Join(", ", ConnectionProfiles)}]";
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4
    }
}
