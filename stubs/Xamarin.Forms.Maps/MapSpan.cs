// Stand-in for Xamarin.Forms.Maps' MapSpan: the part of the map shown, a centre and its height and width in degrees.
using System;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A region around Center, LatitudeDegrees tall and LongitudeDegrees wide.
    /// </summary>
    public sealed class MapSpan
    {
        // Mean earth circumference / 360: the length of one degree of latitude.
        const double MetersPerDegreeLatitude = 40030173.59 / 360.0;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.99e-5), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.99e-5), 180.0);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>
        /// Half the smaller side of the region.
        /// </summary>
        public Distance Radius
        {
            get
            {
                double northSouth = LatitudeDegrees * MetersPerDegreeLatitude / 2;
                double eastWest = LongitudeDegrees * MetersPerDegreeLatitude * Math.Cos(Center.Latitude * Math.PI / 180.0) / 2;
                return new Distance(Math.Min(northSouth, eastWest));
            }
        }

        /// <summary>
        /// The square region whose sides are radius away from center.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latDegrees = 2 * radius.Meters / MetersPerDegreeLatitude;
            double cos = Math.Cos(center.Latitude * Math.PI / 180.0);
            double lonDegrees = cos < 1e-9 ? 180.0 : latDegrees / cos;
            return new MapSpan(center, latDegrees, lonDegrees);
        }
    }
}
