using Mivitor.Xampfire.Firestore.Models;
using System.Collections.Generic;

namespace Mivitor.Xampfire.Injections.Firebase.Firestore
{
    /// <summary>
    /// A snapshot is what we get after fetching a document.<br/>
    /// It's used to get information about the query result or the document itself.<br/>
    /// 
    /// For instance, 'Exists' will tell you if the item really exists, or if the requested item had become deleted.<br/>
    /// If the document does exist, the ModelFromData method will return the model object. (make sure to return 'null' when the document doesn't exit)
    /// </summary>
    public interface IDocumentSnapshot<T> where T : BaseModel
    {
        string Id { get; }
        bool Exists { get; }

        // Helps us extract the model from the raw data
        // IE: serializes the DB data
        T ModelFromData();

        /// <summary>
        /// keyPath may be dotted to reach nested fields.
        /// </summary>
        object GetField(string keyPath);

        // Key-value format of the fields of your object
        Dictionary<string, object> Data { get; }
    }
}
