// Stand-in for Xamarin.Essentials.Geolocation: the position the host gave the "phone" (none by default).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Answers with CurrentLocation, which the host sets; null while it has none.
    /// </summary>
    public static class Geolocation
    {
        static readonly object sync = new object();
        static Location current;

        /// <summary>
        /// For the host: where the phone is now (null: no fix). Stored with the time it was set.
        /// </summary>
        public static Location CurrentLocation
        {
            get
            {
                lock (sync)
                {
                    return current == null ? null : new Location(current);
                }
            }
            set
            {
                lock (sync)
                {
                    current = value == null ? null : new Location(value) { Timestamp = DateTimeOffset.UtcNow };
                }
            }
        }

        /// <summary>
        /// The last fix, with the time it was taken.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(CurrentLocation);

        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest(), CancellationToken.None);

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync(request, CancellationToken.None);

        /// <summary>
        /// A fresh fix: the current position stamped now.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            var location = CurrentLocation;
            if (location != null)
                location.Timestamp = DateTimeOffset.UtcNow;
            return Task.FromResult(location);
        }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; } = GeolocationAccuracy.Default;

        public TimeSpan Timeout { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }
}
