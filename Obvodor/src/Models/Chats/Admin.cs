/*
 * Stores admin entries as documents in an "admins" subcollection under a parent model, each keyed
 * by the user's id. SetAdminAsync either writes a stub that copies the user's display name and
 * thumbnail, or deletes that user's document. UpsertAsync saves the model through its collection
 * reference.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

/// @cond
namespace Obvodor.Models.Chats
{
    [Collection("admins")]
    public class Admin : BaseModel
    {
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            var docRef = await GetCollectionRef<Admin>().AddAsync(ref model, overwrite);
        }

        public static async Task SetAdminAsync(IUserStub user, BaseModel parentModel,
            bool setAdmin)
        {
            var collRef = parentModel.GetSubcollectionRef<Admin>();
            if (setAdmin)
            {
                var adminStub = new Admin { DisplayName = user.DisplayName, Thumbnail = user.Thumbnail };
                // The id and the subcollection path are set before UpsertAsync, so the write is
                // addressed by the user's id under this parent.
                adminStub.SetId<Admin>(user.Id, collRef.GetPath());
                await adminStub.UpsertAsync();
            }
            else
            {
                await collRef.GetDocument(user.Id).DeleteAsync();
            }
        }
    }
}
