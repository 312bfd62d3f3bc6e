// Stand-in for Xamarin.Forms.Maps' Position: a latitude and longitude in degrees.
using System;
using System.Globalization;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Latitude clamped to -90..90, longitude brought into -180..180.
    /// </summary>
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            // Here longitude wraps around, so 190 gives -170. Xamarin.Forms.Maps instead clamps it
            // to -180..180, so 190 gives 180.
            var lon = longitude % 360.0;
            if (lon > 180.0)
                lon -= 360.0;
            else if (lon < -180.0)
                lon += 360.0;
            Longitude = lon;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;

        public override bool Equals(object obj) => obj is Position other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);

        public override string ToString() =>
            Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture);
    }
}
