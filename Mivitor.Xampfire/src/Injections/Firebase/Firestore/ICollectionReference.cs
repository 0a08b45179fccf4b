/*
 * Typed collection reference. It extends IQuery, so a collection can be filtered and queried
 * directly, and it adds documents from a model or from a field dictionary.
 */
using Mivitor.Xampfire.Firestore.Models;
using System.Threading.Tasks;
using System.Collections.Generic;



namespace Mivitor.Xampfire.Injections.Firebase.Firestore
{
    public interface ICollectionReference<T> : IQuery<T> where T: BaseModel
    {
        string GetId();
        string GetPath();

        IDocumentReference<T> GetParent();

        /// <summary>
        /// The model is passed by ref so an implementation can write back to the caller's variable.
        /// </summary>
        Task<IDocumentReference<T>> AddAsync(ref T modelRef, bool overwrite = false);
        Task<IDocumentReference<T>> AddAsync(string documentId, Dictionary<string, object> fields, bool overwrite = false);

        IDocumentReference<T> GetDocument(string path);
    }
}
