/*
 * Entry point that gives typed collection and document references by path, plus id generation.
 */
using Mivitor.Xampfire.Firestore.Models;

namespace Mivitor.Xampfire.Injections.Firebase.Firestore
{
    public interface IFirestore
    {
        /// <summary>
        /// BaseModel builds paths from its CollectionAttribute name and passes them here.
        /// </summary>
        ICollectionReference<T> GetCollection<T>(string explicitPath = null) where T: BaseModel;
        IDocumentReference<T> GetDocument<T>(string explicitPath = null) where T: BaseModel;

        string GenerateUid();

        object FieldValueDelete { get; }
    }
}
