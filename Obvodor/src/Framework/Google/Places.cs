/*
 * Calls the Maps Places autocomplete, place-details and geocoding endpoints through
 * API.MakeRequest and returns the JSON reply as the typed classes in the Response folder. Every
 * request carries the browser key and the current app language. The two Places calls also send the
 * current Firebase user's Uid as the session token, so Firebase.Auth.CurrentUser must be non-null
 * when they run.
 */
using Obvodor.Framework.Google.Response;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Obvodor.Framework.Google
{
    public class Places
    {
        /// <summary>
        /// The base URL of Google's Maps web services (Places and Geocoding).
        /// </summary>
        public static string BaseUrl { get; set; } = "https://maps.googleapis.com/maps/api/";

        public static async Task<PlaceResponse> Autocomplete(string input)
        {
            return await API.MakeRequest<PlaceResponse>(BaseUrl + "place/autocomplete/json", null, new Dictionary<string, string>
            {
                { "input", input },
                { "key", Constants.GoogleApiCredentials.BrowserKey },
                { "sessiontoken", Firebase.Auth.CurrentUser.Uid },
                { "language", App.CurrentLanguage },
                { "types", "(cities)" }
            });
        }

        public static async Task<PlaceDetailsResponse> PlaceDetails(string placeId)
        {
            return await API.MakeRequest<PlaceDetailsResponse>(BaseUrl + "place/details/json", null, new Dictionary<string, string>
            {
                { "placeid", placeId },
                { "key", Constants.GoogleApiCredentials.BrowserKey },
                { "sessiontoken", Firebase.Auth.CurrentUser.Uid },
                { "language", App.CurrentLanguage },
                { "fields", "address_components,formatted_address,geometry,types,place_id" }
            });
        }

        public static async Task<GeocodeResponse> Geocode(string address)
        {
            return await API.MakeRequest<GeocodeResponse>(BaseUrl + "geocode/json", null, new Dictionary<string, string>
            {
                { "address", address },
                { "language", App.CurrentLanguage },
                { "key", Constants.GoogleApiCredentials.BrowserKey }
            });
        }

        public static async Task<GeocodeResponse> ReverseGeocode(GeoPoint geopoint)
        {
            return await API.MakeRequest<GeocodeResponse>(BaseUrl + "geocode/json", null, new Dictionary<string, string>
            {
                { "latlng", FormattableString.Invariant($"{geopoint.Latitude},{geopoint.Longitude}") },
                { "language", App.CurrentLanguage },
                { "key", Constants.GoogleApiCredentials.BrowserKey }
            });
        }
    }
}
