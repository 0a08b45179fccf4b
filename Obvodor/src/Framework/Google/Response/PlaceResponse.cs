/*
 * Newtonsoft.Json model of a Places autocomplete reply, returned by Places.Autocomplete. It holds
 * a status and a list of predictions, each with its description, place ID and the pieces of text
 * that matched the input.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obvodor.Framework.Google.Response
{
    public class PlaceResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("predictions")]
        public List<Prediction> Predictions { get; set; }

        public class Prediction
        {
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("id")]
            public string Id { get; set; }
            [JsonProperty("matched_substrings")]
            public List<MatchedSubstring> MatchedSubstrings { get; set; }
            [JsonProperty("place_id")]
            public string PlaceId { get; set; }
            [JsonProperty("reference")]
            public string Reference { get; set; }
            [JsonProperty("terms")]
            public List<Term> Terms { get; set; }
            [JsonProperty("types")]
            public List<string> Types { get; set; }
        }

        /// <summary>
        /// Offset and Length locate, in characters, a part of Description that matched the typed
        /// input; for input "par" and description "Paris, France", the offset is 0 and the length
        /// is 3.
        /// </summary>
        public class MatchedSubstring
        {
            [JsonProperty("length")]
            public long Length { get; set; }
            [JsonProperty("offset")]
            public long Offset { get; set; }
        }

        public class Term
        {
            [JsonProperty("offset")]
            public long Offset { get; set; }
            [JsonProperty("value")]
            public string Value { get; set; }
        }
    }
}
