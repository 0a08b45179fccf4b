/*
 * Defines two Firestore models: Counter, a single count stored in the counters collection, and
 * CounterUsers, stored in the users collection with no fields beyond BaseModel's. Both save
 * through AddAsync on their own collection.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Mivitor.Xampfire.Firestore.Models;
using Firestore = Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Obvodor.Models
{
    [Firestore.Collection("counters")]
    public class Counter : BaseModel
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // this cannot be passed by ref in a class, so a local copy is passed instead.
            var model = this;
            await GetCollectionRef<Counter>().AddAsync(ref model, overwrite);
        }
    }

    /// <summary>
    /// Declares no data of its own, so a save writes only what BaseModel serializes.
    /// </summary>
    [Firestore.Collection("users")]
    public class CounterUsers : BaseModel
    {
        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<CounterUsers>().AddAsync(ref model, overwrite);
        }
    }
}
