// Stand-in for Xamarin.Essentials.Location: a point on the earth and the great-circle distance between two.
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    public class Location
    {
        const double EarthRadiusKm = 6371.0;
        const double KmPerMile = 1.609344;

        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public Location(double latitude, double longitude, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        /// <summary>
        /// Copies just these five values, because this stub's Location has no Speed or Course; the
        /// Xamarin.Essentials Location has both, and its copy constructor carries them over as
        /// well.
        /// </summary>
        public Location(Location point)
        {
            if (point == null)
                throw new ArgumentNullException(nameof(point));
            Latitude = point.Latitude;
            Longitude = point.Longitude;
            Altitude = point.Altitude;
            Accuracy = point.Accuracy;
            Timestamp = point.Timestamp;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public double? Accuracy { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units) =>
            CalculateDistance(locationStart.Latitude, locationStart.Longitude, locationEnd.Latitude, locationEnd.Longitude, units);

        public static double CalculateDistance(double latitudeStart, double longitudeStart, Location locationEnd, DistanceUnits units) =>
            CalculateDistance(latitudeStart, longitudeStart, locationEnd.Latitude, locationEnd.Longitude, units);

        /// <summary>
        /// Haversine distance on a sphere of the earth's mean radius.
        /// </summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double ToRad(double deg) => deg * Math.PI / 180.0;
            var dLat = ToRad(latitudeEnd - latitudeStart);
            var dLon = ToRad(longitudeEnd - longitudeStart);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(ToRad(latitudeStart)) * Math.Cos(ToRad(latitudeEnd)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var km = EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? km / KmPerMile : km;
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "Latitude: {0}, Longitude: {1}, Altitude: {2}, Accuracy: {3}, Timestamp: {4}",
                Latitude, Longitude, Altitude?.ToString(CultureInfo.InvariantCulture) ?? "null", Accuracy?.ToString(CultureInfo.InvariantCulture) ?? "null", Timestamp);
    }

    public static class LocationExtensions
    {
        public static double CalculateDistance(this Location locationStart, Location locationEnd, DistanceUnits units) =>
            Location.CalculateDistance(locationStart, locationEnd, units);
    }

    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }
}
