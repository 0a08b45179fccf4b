using Mivitor.Xampfire.Firestore.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mivitor.Xampfire.Injections.Firebase.Firestore
{
    /// <summary>
    /// A reference captures the path.<br/>
    /// You can use the reference to create documents or query specific documents from a collection, or delete, update etc...
    /// </summary>
    public interface IDocumentReference<T> where T : BaseModel
    {
		string GetId();
        string GetPath();

        /// <summary>
        /// The collection holding this document; BaseModel.GetCollectionRef uses its path.
        /// </summary>
        ICollectionReference<T> GetParent();

		Task<IDocumentSnapshot<T>> GetAsync();

        /// <summary>
        /// Subcollection under this document; explicitPath can name it directly.
        /// </summary>
        ICollectionReference<T> GetCollection(string explicitPath = null);
        ICollectionReference<U> GetCollection<U>(string explicitPath = null) where U : BaseModel;

        Task DeleteAsync();
        Task UpdateAsync(T model);
        Task UpdateAsync(Dictionary<string, object> fields);

        /// <summary>
        /// The returned Action removes the listener; errors arrive as text.
        /// </summary>
        Action AddSnapshotListener(Action<IDocumentSnapshot<T>> onChanged, Action<string> onError);
    }
}
