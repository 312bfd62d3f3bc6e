using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;

namespace meltetix
{
    /// <summary>
    /// Position of the phone and distances, in kilometres.
    /// </summary>
    public static class GeoUtility
    {
        /// <summary>
        /// With fresh the phone is asked for a new fix; otherwise the last known one is used when
        /// there is one. Null when no position can be read.
        /// </summary>
        public static async Task<Position?> GetCurrentPosition(bool fresh)
        {
            try
            {
                Location location = null;
                if (!fresh)
                {
                    location = await Geolocation.GetLastKnownLocationAsync();
                }
                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(10)));
                }
                if (location == null)
                {
                    return null;
                }
                return new Position(location.Latitude, location.Longitude);
            }
            catch (Exception e)
            {
                App.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Great-circle distance between two positions, in kilometres rounded to one decimal.
        /// </summary>
        public static double CalculateDistance(Position from, Position to)
        {
            return CalculateDistance(from.Latitude, from.Longitude, to.Latitude, to.Longitude);
        }

        /// <summary>
        /// Great-circle distance between two points given by their coordinates, in kilometres
        /// rounded to one decimal.
        /// </summary>
        public static double CalculateDistance(double fromLatitude, double fromLongitude, double toLatitude, double toLongitude)
        {
            return Math.Round(Location.CalculateDistance(fromLatitude, fromLongitude, toLatitude, toLongitude, DistanceUnits.Kilometers), 1);
        }

        /// <summary>
        /// Distance from the phone's last known position; null when there is no position.
        /// </summary>
        public static async Task<double?> CalculateDistanceFromMe(Position to)
        {
            var me = await GetCurrentPosition(false);
            if (me == null)
            {
                return null;
            }
            return CalculateDistance(me.Value, to);
        }
    }
}
