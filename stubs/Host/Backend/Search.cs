// Stand-in for the search backend (the function that answers each new search/{id} document from Elasticsearch): the
// request's index is searched in the Firestore stand-in's store, by text (q) or by geo distance (body), and the hits are
// written back to the document's "response" in Elasticsearch's shape.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Obvodor.Host.Firebase;

namespace Obvodor.Host.Backend
{
    public class Search
    {
        /// <summary>
        /// The collection each index holds.
        /// </summary>
        static readonly Dictionary<string, string> Indexes = new Dictionary<string, string>
        {
            ["prayers"] = "prayers",
            ["groups"] = "groups",
            ["catechism-en"] = "catechism/en/paragraphs",
            ["catechism"] = "catechism/es/paragraphs",
        };

        readonly Firestore firestore;

        public Search(Firestore firestore)
        {
            this.firestore = firestore;
            firestore.Written += (path, doc) =>
            {
                if (path.StartsWith("search/") && path.Count(c => c == '/') == 1 && doc?["request"] is JObject request && !(doc["response"] is JObject))
                    firestore.Update(path, new Dictionary<string, object> { ["response"] = Answer(request) });
            };
        }

        public JObject Answer(JObject request)
        {
            // Elasticsearch's default size is 10, not 100.
            var size = (int?)request["size"] ?? 100;
            var from = (int?)request["from"] ?? 0;
            // Elasticsearch answers an unknown index with an error, not empty hits.
            var docs = Indexes.TryGetValue((string)request["index"] ?? "", out var collection) ? firestore.List(collection) : new List<KeyValuePair<string, JObject>>();
            IEnumerable<(KeyValuePair<string, JObject> Doc, double Score)> hits;
            if (request.SelectToken("body.query.bool.filter.geo_distance") is JObject geo)
            {
                // The unit is dropped and the number is read as miles, so "10km" means 10 miles;
                // Elasticsearch honours the unit.
                var miles = double.Parse(Regex.Match((string)geo["distance"], @"[\d.]+").Value, CultureInfo.InvariantCulture);
                var lat = (double)geo["geopoint"]["lat"];
                var lon = (double)geo["geopoint"]["lon"];
                hits = docs.Where(d => d.Value.SelectToken("location.geopoint") is JObject p
                        && Places.DistanceKm(lat, lon, (double)p["latitude"], (double)p["longitude"]) <= miles * 1.609344)
                    .Select(d => (d, 1.0));
            }
            else
            {
                // Text match: a hit's score is the number of the query's words found in its text fields.
                var words = Regex.Matches(((string)request["q"] ?? "").ToLowerInvariant(), @"\w+").Select(m => m.Value).ToList();
                // Words match as prefixes ("pray" finds "prayer") and the score counts matched
                // words, unlike Elasticsearch's whole-term relevance scoring.
                hits = docs.Select(d => (Doc: d, Text: string.Join(" ", d.Value.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String)).ToLowerInvariant()))
                    .Select(d => (d.Doc, Score: (double)words.Count(w => Regex.IsMatch(d.Text, $@"\b{Regex.Escape(w)}"))))
                    .Where(h => h.Score > 0).OrderByDescending(h => h.Score);
            }
            var all = hits.ToList();
            return new JObject
            {
                ["took"] = 1,
                ["timed_out"] = false,
                ["_shards"] = new JObject { ["total"] = 1, ["successful"] = 1, ["skipped"] = 0, ["failed"] = 0 },
                ["hits"] = new JObject
                {
                    ["total"] = new JObject { ["value"] = all.Count, ["relation"] = "eq" },
                    ["max_score"] = all.Count > 0 ? all.Max(h => h.Score) : (double?)null,
                    ["hits"] = new JArray(all.Skip(from).Take(size).Select(h => new JObject
                    {
                        ["_index"] = request["index"],
                        ["_id"] = h.Doc.Key.Split('/').Last(),
                        ["_score"] = h.Score,
                        ["_source"] = h.Doc.Value,
                    })),
                },
            };
        }
    }
}
