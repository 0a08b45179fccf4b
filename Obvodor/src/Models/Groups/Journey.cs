/*
 * Extends the group model with a start and end date and with the title and message shown while the
 * journey is unavailable. It saves through the collection reference for Journey rather than Group.
 */
using System;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models.Groups
{
    /// <summary>
    /// A group whose posts open one day at a time from StartsAt.
    /// </summary>
    [Collection("journeys")]
    public class Journey : Group
    {
        /// <summary>
        /// JourneyStub copies EndsAt and treats its default value as a journey that never finishes.
        /// </summary>
        [JsonProperty("startsAt"), JsonConverter(typeof(DateTimeConverter))]
        public DateTime StartsAt { get; set; }

        [JsonProperty("endsAt"), JsonConverter(typeof(DateTimeConverter))]
        public DateTime EndsAt { get; set; }

        [JsonProperty("unavailableDisplayTitle")]
        public string UnavailableDisplayTitle { get; set; }

        [JsonProperty("unavailableDisplayMessage")]
        public string UnavailableDisplayMessage { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Journey>().AddAsync(ref model, overwrite);
        }
    }
}
