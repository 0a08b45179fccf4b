using Newtonsoft.Json;

namespace Obvodor.Models.Groups
{
    /// <summary>
    /// One tab of a group page: a feed of the group's posts with this tab id, or a web page when
    /// UrlPath is set.
    /// </summary>
    public class GroupTab
    {
        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("urlPath")]
        public string UrlPath { get; set; }

        [JsonProperty("isFeed")]
        public bool IsFeed { get; set; }

        [JsonIgnore]
        public bool Exists { get; set; }

        public GroupTab()
        {
            // Every new tab gets a fresh id; the private setter lets deserialised data replace it.
            Id = Framework.Google.Firebase.Firestore.GenerateUid();
        }

        public GroupTab Clone() => (GroupTab)MemberwiseClone();
    }
}
