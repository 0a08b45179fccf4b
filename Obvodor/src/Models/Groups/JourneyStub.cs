using System;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;

namespace Obvodor.Models.Groups
{
    /// <summary>
    /// The journey a small-group chat is going through, stored inside the chat.
    /// </summary>
    public class JourneyStub
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("endsAt"), JsonConverter(typeof(DateTimeConverter))]
        public DateTime EndsAt { get; set; }

        /// <summary>
        /// A journey without an end date never finishes.
        /// </summary>
        [JsonIgnore]
        public bool IsFinished => EndsAt != default(DateTime) && EndsAt < DateTime.Now;

        public JourneyStub()
        {
        }

        public JourneyStub(Journey journey)
        {
            Id = journey.Id;
            Name = journey.Name;
            EndsAt = journey.EndsAt;
        }
    }
}
