/*
 * Firestore model for the permissions collection that declares no fields of its own and only
 * supplies the upsert that targets that collection.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Obvodor.Models
{
    [Collection("permissions")]
    public class Permission : BaseModel
    {
        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Permission>().AddAsync(ref model, overwrite);
        }
    }
}
