// Stand-in for Google's Places API (autocomplete, place details) and Geocoding API (by address and by latlng), answering
// in Google's JSON from the places in data/places.json (each a geocoding result).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obvodor.Host.Backend
{
    /// <summary>
    /// Only the places in the data file are searched, and every other parameter, such as key,
    /// language or location bias, is ignored, unlike Google's services.
    /// </summary>
    public class Places
    {
        readonly List<JObject> places;

        public Places(string dataDir)
        {
            var file = Path.Combine(dataDir, "places.json");
            places = File.Exists(file) ? JsonConvert.DeserializeObject<List<JObject>>(File.ReadAllText(file)) : new List<JObject>();
        }

        public void MapTo(Server server)
        {
            server.Map("/maps/api/place/autocomplete/json", r => Autocomplete(r.Params["input"] ?? ""));
            server.Map("/maps/api/place/details/json", r => Result(places.FirstOrDefault(p => (string)p["place_id"] == r.Params["placeid"])));
            // A request with neither latlng nor address gets ZERO_RESULTS in this stub; Google's
            // Geocoding API answers INVALID_REQUEST.
            server.Map("/maps/api/geocode/json", r => r.Params["latlng"] != null ? Nearest(r.Params["latlng"]) : Results(Matching(r.Params["address"] ?? "")));
        }

        static string Address(JObject place) => (string)place["formatted_address"];

        /// <summary>
        /// Places with a part of the address that starts with the input (as "Spring" finds "Springfield, IL, USA").
        /// </summary>
        List<JObject> Matching(string input)
        {
            input = input.Trim();
            return places.Where(p => input.Length > 0 && (Address(p).StartsWith(input, StringComparison.OrdinalIgnoreCase)
                || Address(p).Split(", ").Any(part => part.StartsWith(input, StringComparison.OrdinalIgnoreCase)))).ToList();
        }

        Server.Response Autocomplete(string input)
        {
            var predictions = Matching(input).Select(p =>
            {
                var address = Address(p);
                var terms = new JArray();
                var offset = 0;
                foreach (var term in address.Split(", "))
                {
                    terms.Add(new JObject { ["offset"] = offset, ["value"] = term });
                    offset += term.Length + 2;
                }
                return new JObject
                {
                    ["description"] = address,
                    ["id"] = p["place_id"],
                    ["place_id"] = p["place_id"],
                    ["reference"] = p["place_id"],
                    ["matched_substrings"] = new JArray(new JObject { ["offset"] = address.IndexOf(input.Trim(), StringComparison.OrdinalIgnoreCase), ["length"] = input.Trim().Length }),
                    ["terms"] = terms,
                    ["types"] = p["types"],
                };
            }).ToList();
            return Server.Json(new { predictions, status = predictions.Count > 0 ? "OK" : "ZERO_RESULTS" });
        }

        static Server.Response Result(JObject place) => Server.Json(place == null ? (object)new { status = "NOT_FOUND" } : new { result = place, status = "OK" });

        static Server.Response Results(List<JObject> results) => Server.Json(new { results, status = results.Count > 0 ? "OK" : "ZERO_RESULTS" });

        /// <summary>
        /// Reverse geocoding: the place nearest the point, within 50 km.
        /// </summary>
        Server.Response Nearest(string latlng)
        {
            // A malformed latlng throws here, so the server answers 500 instead of Google's
            // INVALID_REQUEST status.
            var point = latlng.Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
            var nearest = places.Select(p => (Place: p, Km: DistanceKm(point[0], point[1], (double)p["geometry"]["location"]["lat"], (double)p["geometry"]["location"]["lng"])))
                .Where(p => p.Km <= 50).OrderBy(p => p.Km).Select(p => p.Place).Take(1).ToList();
            return Results(nearest);
        }

        /// <summary>
        /// Great-circle distance.
        /// </summary>
        public static double DistanceKm(double lat1, double lon1, double lat2, double lon2)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 6371.0088 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }
}
