/*
 * Newtonsoft.Json model of a Google geocoding reply, also used for place-details results: a status
 * and a list of results, each with address parts, geometry and type strings. AddressComponents
 * also holds the known type-string constants, which are matched against the Types lists.
 * Result.PostalCode is the one computed member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Obvodor.Framework.Google.Response
{
    public class GeocodeResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("results")]
        public List<Result> Results { get; set; }

        /// <summary>
        /// Shared with PlaceDetailsResponse, so a field added here is also filled from
        /// place-details replies, as long as Places.PlaceDetails requests it in its fields list.
        /// </summary>
        public class Result
        {
            [JsonProperty("place_id")]
            public string PlaceId { get; set; }

            [JsonProperty("formatted_address")]
            public string FormattedAddress { get; set; }

            [JsonProperty("address_components")]
            public List<AddressComponents> AddressComponents { get; set; }

            [JsonProperty("geometry")]
            public Geometry Geometry { get; set; }

            [JsonProperty("types")]
            public List<string> Types { get; set; }

            /// <summary>
            /// This property is neither read from nor written to JSON. It returns the ShortName of
            /// the first component whose Types contains postal_code, or null when none does; a null
            /// AddressComponents list throws. The constant is qualified with GeocodeResponse
            /// because, inside Result, the bare name AddressComponents means the list property, not
            /// the nested class.
            /// </summary>
            [JsonIgnore]
            public string PostalCode => AddressComponents.FirstOrDefault(c => c.Types.Contains(GeocodeResponse.AddressComponents.PostalCode))?.ShortName;
        }

        /// <see cref="https://developers.google.com/maps/documentation/javascript/geocoding#GeocodingAddressTypes"/>
        public class AddressComponents
        {
            /// <summary>
            /// These are the type strings that appear in the Types lists of results and components;
            /// compare against them rather than against literals.
            /// </summary>
            public const string StreetAddress = "street_address";
            public const string Route = "route";
            public const string Intersection = "intersection";
            public const string Political = "political";
            public const string Country = "country";
            public const string AdministrativeAreaLevel1 = "administrative_area_level_1";
            public const string AdministrativeAreaLevel2 = "administrative_area_level_2";
            public const string AdministrativeAreaLevel3 = "administrative_area_level_3";
            public const string AdministrativeAreaLevel4 = "administrative_area_level_4";
            public const string AdministrativeAreaLevel5 = "administrative_area_level_5";
            public const string ColloquialArea = "colloquial_area";
            public const string Locality = "locality";
            public const string Sublocality = "sublocality";
            public const string Neighborhood = "neighborhood";
            public const string Premise = "premise";
            public const string Subpremise = "subpremise";
            public const string PostalCode = "postal_code";
            public const string NaturalFeature = "natural_feature";
            public const string Airport = "airport";
            public const string Park = "park";
            public const string PointOfInterest = "point_of_interest";

            [JsonProperty("long_name")]
            public string LongName { get; set; }

            [JsonProperty("short_name")]
            public string ShortName { get; set; }

            [JsonProperty("types")]
            public List<string> Types { get; set; }
        }

        public class Geometry
        {
            [JsonProperty("location")]
            public LatLng Location { get; set; }

            [JsonProperty("location_type")]
            public string LocationType { get; set; }

            [JsonProperty("viewport")]
            public Viewport Viewport { get; set; }
        }

        public class Viewport
        {
            [JsonProperty("northeast")]
            public LatLng Northeast { get; set; }

            [JsonProperty("southwest")]
            public LatLng Southwest { get; set; }
        }

        /// <summary>
        /// Holds coordinates in degrees as doubles; the same class serves the location and both
        /// viewport corners.
        /// </summary>
        public class LatLng
        {
            [JsonProperty("lat")]
            public double Latitude { get; set; }

            [JsonProperty("lng")]
            public double Longitude { get; set; }
        }
    }
}
