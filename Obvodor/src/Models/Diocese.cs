/*
 * Models a diocese in the dioceses collection with a name and the id of its primary group.
 * FindByNameAsync looks one up by exact name, and GetPrimaryGroupAsync loads the referenced Group.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;
using Firestore = Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Obvodor.Models
{
    [Firestore.Collection("dioceses")]
    public class Diocese : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("primaryGroupid")]
        public string PrimaryGroupId { get; set; }

        public static async Task<Diocese> FindByNameAsync(string name)
        {
            // Blank or null names return null without querying the store.
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            var diocesesRef = Firebase.Firestore.GetCollection<Diocese>();
            // Exact equality match; if several dioceses share the name, Limit(1) keeps only one of
            // them.
            var q = await diocesesRef.Where("name", "==", name).Limit(1).QueryAsync();

            if (q.Documents.Length > 0)
            {
                return q.Documents[0].ModelFromData();
            }

            return null;
        }

        public async Task<Group> GetPrimaryGroupAsync()
            => await GetModelAsync<Group>(PrimaryGroupId);

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // this cannot be passed by ref in a class, so a local copy is passed.
            var model = this;
            await GetCollectionRef<Diocese>().AddAsync(ref model, overwrite);
        }
    }
}
