/*
 * Records a user who viewed a post as a document in the post's "viewers" subcollection, keyed by
 * that user's id and carrying name and thumbnail. ViewCountNeedsUpdate has only a getter that
 * returns true, so every serialized viewer carries the flag set. UpsertAsync saves through the
 * collection reference.
 */
using System;
using System.Threading.Tasks;
using Obvodor.ViewModels;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

/// @cond
namespace Obvodor.Models.Groups
{
    [Collection("viewers")]
    public class Viewer : BaseModel, IUserStub
    {
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("viewCountNeedsUpdate")]
        [JsonConverter(typeof(BoolConverter))]
        public bool ViewCountNeedsUpdate => true;

        public Viewer()
        {
        }

        public Viewer(User user, Post post) : this()
        {
            // The document is addressed by the user's id under the given post's viewers
            // subcollection.
            SetId<Viewer>(user.Id, post.GetSubcollectionRef<Viewer>().GetPath());
            DisplayName = user.FullName;
            Thumbnail = user.Thumbnail;
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            var docRef = await GetCollectionRef<Viewer>().AddAsync(ref model, overwrite);
        }

        string IUserStub.Id => Id;
    }
}
