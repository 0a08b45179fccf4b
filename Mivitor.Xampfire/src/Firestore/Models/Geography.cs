/*
 * Geographic helpers. GeoPoint stores coordinates and measures great-circle distance, UnitOfLength
 * converts the result from miles, and Geography builds a latitude/longitude bounding box around a
 * point on the WGS-84 ellipsoid.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Mivitor.Xampfire.Firestore.Models
{
    public class GeoPoint
    {
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Not serialized; holds the last result of the instance DistanceTo so DisplayDistance can
        /// show it.
        /// </summary>
        [JsonIgnore]
        public double CalcDistance { get; set; }

        [JsonIgnore]
        public string DisplayDistance { get { return CalcDistance.ToString("0.00") + " mi"; } }

        public GeoPoint()
        {
        }

        public GeoPoint(double lat, double lon)
        {
            Latitude = lat;
            Longitude = lon;
        }

        public double DistanceTo(GeoPoint geo, UnitOfLength unitOfLength)
        {
            if (geo == null)
            {
                // A null target gives 0 and leaves CalcDistance unchanged.
                return 0;
            }

            CalcDistance = GeoPoint.DistanceTo(this, geo, unitOfLength);
            return CalcDistance;
        }

        public static double DistanceTo(GeoPoint g1, GeoPoint g2, UnitOfLength unitOfLength)
        {
            var theta = g1.Longitude - g2.Longitude;

            // Spherical law of cosines: the result is the cosine of the central angle between the
            // two points.
            var dist = (Math.Sin(deg2rad(g1.Latitude)) * Math.Sin(deg2rad(g2.Latitude))) +
                       (Math.Cos(deg2rad(g1.Latitude)) * Math.Cos(deg2rad(g2.Latitude)) * Math.Cos(deg2rad(theta)));

            // Rounding can push the cosine just past ±1, and Acos would then give NaN, so it is
            // clamped first.
            dist = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dist)));
            dist = rad2deg(dist);
            // One degree of arc is 60 nautical miles and 1.1515 converts those to statute miles;
            // two equator points 1° of longitude apart come out at about 69.09 miles.
            dist = dist * 60 * 1.1515;

            return unitOfLength.ConvertFromMiles(dist);
        }

        private static double deg2rad(double degrees) => (Math.PI * degrees / 180.0);
        private static double rad2deg(double radians) => (180.0 * radians / Math.PI);
    }

    public class UnitOfLength
    {
        /// <summary>
        /// Multipliers from statute miles; Miles keeps the value, so 10 miles gives 16.09344 km.
        /// </summary>
        public static UnitOfLength Kilometers = new UnitOfLength(1.609344);
        public static UnitOfLength NauticalMiles = new UnitOfLength(0.8684);
        public static UnitOfLength Miles = new UnitOfLength(1);

        private readonly double _fromMilesFactor;

        private UnitOfLength(double fromMilesFactor)
        {
            _fromMilesFactor = fromMilesFactor;
        }

        public double ConvertFromMiles(double input)
        {
            return input * _fromMilesFactor;
        }
    }

    public static class Geography
    {
        /// <summary>
        /// Bounding box surrounding the point at given coordinates,
        /// assuming local approximation of Earth surface as a sphere
        /// of radius given by WGS84
        /// </summary>
        /// <param name="point">Center point, coordinates in degrees</param>
        /// <param name="radiusInMiles">Half side of the bounding box in miles</param>
        /// <returns>Bounding box</returns>
        public static BoundingBox GetBoundingBox(GeoPoint point, double radiusInMiles)
        {
            // Miles are converted to kilometres here and then to metres, to match the radius
            // returned by WGS84EarthRadius.
            double halfSideInKm = radiusInMiles * 1.60934;

            var latRad = Deg2rad(point.Latitude);
            var lonRad = Deg2rad(point.Longitude);

            var halfSide = 1000 * halfSideInKm;

            // Radius of Earth at given latitude
            var radius = WGS84EarthRadius(latRad);
            // Radius of the parallel at given latitude
            var pradius = radius * Math.Cos(latRad);

            // The half side divided by the radius is an angle in radians; at the equator a 10-mile
            // radius gives 16093.4 / 6378137 ≈ 0.00252 rad, about 0.145° on each side.
            var latMin = latRad - halfSide / radius;
            var latMax = latRad + halfSide / radius;
            // Longitude uses the smaller parallel radius, so the longitude span widens with
            // latitude and grows without bound near the poles; results are not wrapped into ±180.
            var lonMin = lonRad - halfSide / pradius;
            var lonMax = lonRad + halfSide / pradius;

            return new BoundingBox
            {
                MinPoint = new GeoPoint
                {
                    Latitude = Rad2deg(latMin),
                    Longitude = Rad2deg(lonMin)
                },

                MaxPoint = new GeoPoint
                {
                    Latitude = Rad2deg(latMax),
                    Longitude = Rad2deg(lonMax)
                }
            };
        }

        public class BoundingBox
        {
            public GeoPoint MinPoint { get; set; }
            public GeoPoint MaxPoint { get; set; }
        }

        /// <summary>
        /// Earth radius at a given latitude, according to the WGS-84 ellipsoid [m]
        /// </summary>
        /// <param name="lat">Latitude in radians</param>
        static double WGS84EarthRadius(double lat)
        {
            // http://en.wikipedia.org/wiki/Earth_radius

            double An = WGS84_a * WGS84_a * Math.Cos(lat);
            // At latitude 0 Bn and Bd are 0 and the formula reduces to the major semiaxis a; at
            // ±90° it reduces to b.
            double Bn = WGS84_b * WGS84_b * Math.Sin(lat);
            double Ad = WGS84_a * Math.Cos(lat);
            double Bd = WGS84_b * Math.Sin(lat);
            return Math.Sqrt((An * An + Bn * Bn) / (Ad * Ad + Bd * Bd));
        }

        static double Deg2rad(double degrees)
        {
            return Math.PI * degrees / 180.0;
        }

        static double Rad2deg(double radians)
        {
            return 180.0 * radians / Math.PI;
        }

        // Semiaxes of WGS-84 geoidal reference
        const double WGS84_a = 6378137.0; // Major semiaxis [m]
        const double WGS84_b = 6356752.3; // Minor semiaxis [m]
    }

}
