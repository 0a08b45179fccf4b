using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Obvodor.Models
{
    /// <summary>
    /// Has no fields of its own; it only binds BaseModel to the permissions collection.
    /// </summary>
    [Collection("permissions")]
    public class Permission : BaseModel
    {
    }
}
