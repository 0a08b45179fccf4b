/*
 * Place-details reply: a status and a single result parsed with the geocoding Result shape.
 */
using Newtonsoft.Json;

namespace Obvodor.Framework.Google.Response
{
    public class PlaceDetailsResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("result")]
        public GeocodeResponse.Result Result { get; set; }
    }
}
