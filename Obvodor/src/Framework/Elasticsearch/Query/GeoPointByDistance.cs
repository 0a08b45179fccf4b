/*
 * Builds a geo-distance search: match every document, then keep those whose geopoint field lies
 * within a radius of a latitude and longitude. The constructor fills the inherited BaseQuery tree
 * with a GeoFilter as the Filter, so the serialized filter holds geo_distance.
 */
using Newtonsoft.Json;

namespace Obvodor.Framework.Elasticsearch.Query
{
    public class GeoPointByDistance: BaseQuery
    {
        public GeoPointByDistance(double lat, double lon, double distanceInMiles)
        {
            // Caps the hits returned by this query body at 100.
            Size = 100;
            // For 40.0, -74.0 and 5 miles, the body is query.bool with match_all under must, and a
            // filter whose geo_distance has distance "5mi" and geopoint lat 40, lon -74.
            Root = new Query
            {
                Bool = new Bool
                {
                    Must = new Must
                    {
                        MatchAll = new MatchAll()
                    },
                    Filter = new GeoFilter
                    {
                        GeoDistance = new GeoDistance
                        {
                            Distance = $"{distanceInMiles}mi",
                            Geopoint = new GeoPoint
                            {
                                Lat = lat,
                                Lon = lon
                            }
                        }
                    }
                }
            };
        }
        /// <summary>
        /// Adds the geo_distance key under the inherited filter slot.
        /// </summary>
        public class GeoFilter: Filter
        {
            [JsonProperty("geo_distance")]
            public GeoDistance GeoDistance { get; set; }
        }
        
        public class GeoDistance
        {
            [JsonProperty("distance")]
            public string Distance { get; set; }
            [JsonProperty("geopoint")]
            public GeoPoint Geopoint { get; set; }
        }

        /// <summary>
        /// Lat and lon are written as plain numbers under the document field named geopoint.
        /// </summary>
        public class GeoPoint
        {
            [JsonProperty("lat")]
            public double Lat { get; set; }
            [JsonProperty("lon")]
            public double Lon { get; set; }
        }
    }
}
