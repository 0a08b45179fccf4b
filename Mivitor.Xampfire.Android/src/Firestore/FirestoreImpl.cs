using Firebase.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Firestore
{
    /// <summary>
    /// Entry point for Firestore on Android.
    /// </summary>
    public class FirestoreImpl : IFirestore
    {
        public object FieldValueDelete => FieldValue.Delete();

        /// <summary>
        /// Generates a new id locally from a document reference that is never written to.
        /// </summary>
        public static string NewUid()
        {
            return FirebaseFirestore.Instance.Collection("fake").Document().Id;
        }

        public string GenerateUid()
        {
            return NewUid();
        }

        public ICollectionReference<T> GetCollection<T>(string explicitPath = null) where T : BaseModel
        {
            var path = explicitPath ?? BaseModel.GetCollectionName<T>();
            return new CollectionReferenceImpl<T>(FirebaseFirestore.Instance.Collection(path));
        }

        /// <summary>
        /// explicitPath must point to a document, that is an even number of path segments; without
        /// it, a new document with a generated id in the model's collection is referenced.
        /// </summary>
        public IDocumentReference<T> GetDocument<T>(string explicitPath = null) where T : BaseModel
        {
            var reference = explicitPath != null
                ? FirebaseFirestore.Instance.Document(explicitPath)
                : FirebaseFirestore.Instance.Collection(BaseModel.GetCollectionName<T>()).Document();
            return new DocumentReferenceImpl<T>(reference);
        }
    }
}
