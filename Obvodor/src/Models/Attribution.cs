/*
 * Holds a name and a link read from the JSON keys name and link.
 */
using Newtonsoft.Json;

namespace Obvodor.Models
{
    public class Attribution
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
