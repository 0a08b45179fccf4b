/*
 * Firestore model for an entry in the prayerEvents collection, holding a title and a body, with an
 * upsert that writes into that collection.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models
{
    [Collection("prayerEvents")]
    public class PrayerEvent : BaseModel
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("body")]
        public string Body { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<PrayerEvent>().AddAsync(ref model, overwrite);
        }
    }
}
