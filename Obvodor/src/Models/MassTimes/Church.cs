/*
 * Holds one church record as the mass-times webservice returns it, with each property bound to a
 * snake_case JSON key by Newtonsoft attributes. It is a plain data class with no Firestore base
 * type and no load or save methods. Its only computed member turns the numeric distance into
 * display text.
 */
using System.Collections.Generic;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;

namespace Obvodor.Models.MassTimes
{
    public class Church
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Rounds to two decimals and adds a miles suffix, so a Distance of 3.456 reads "3.46 mi".
        /// JsonIgnore keeps the text out of serialized JSON, and it is rebuilt from Distance on
        /// every read.
        /// </summary>
        [JsonIgnore]
        public string DisplayDistance => $"{Distance:0.00} mi";

        // ID from webservice
        [JsonProperty("resultID")]
        public int ResultId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("church_type_name")]
        public string Type { get; set; }

        [JsonProperty("rite_type_name")]
        public string Rite { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("church_address_city_name")]
        public string CityName { get; set; }

        [JsonProperty("church_address_country_territory_name")]
        public string TerritoryName { get; set; }

        [JsonProperty("church_address_county")]
        public string County { get; set; }

        [JsonProperty("church_address_postal_code")]
        public string PostalCode { get; set; }
        [JsonProperty("church_address_providence_name")]
        public string Province { get; set; }

        [JsonProperty("church_address_street_address")]
        public string Address { get; set; }

        /// <summary>
        /// Stays null when the JSON has no worship-times key, because Newtonsoft leaves properties
        /// that have no matching key at their default.
        /// </summary>
        [JsonProperty("church_worship_times")]
        public List<MassTime> MassTimes { get; set; }

        [JsonProperty("comments")]
        public string Comments { get; set; }

        [JsonProperty("diocese_name")]
        public string Diocese { get; set; }

        [JsonProperty("diocese_type_name")]
        public string DioceseType { get; set; }

        [JsonProperty("directions")]
        public string Directions { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Read straight from the JSON as a number and used only for display through
        /// DisplayDistance.
        /// </summary>
        [JsonProperty("distance")]
        public double Distance { get; set; }

        [JsonProperty("language_name")]
        public string Language { get; set; }

        /// <summary>
        /// Typed as object, so any JSON value can be stored here without a fixed shape.
        /// </summary>
        [JsonProperty("lat_long_source")]
        public object LatLongSource { get; set; }

        /// <summary>
        /// Coordinates are kept as the strings the JSON carries, unlike the double fields of
        /// Location, so they need parsing before any maths.
        /// </summary>
        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("military_time")]
        public bool IsMilitaryTime { get; set; }

        [JsonProperty("pastors_name")]
        public string PastorName { get; set; }

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Nullable, so a missing or null JSON value stays distinct from an explicit false.
        /// </summary>
        [JsonProperty("wheel_chair_access")]
        public bool? IsWheelChairAccessible { get; set; }

        /// <summary>
        /// Kept as raw text and not parsed into a date.
        /// </summary>
        [JsonProperty("last_update")]
        public string LastUpdate { get; set; }
    }
}
