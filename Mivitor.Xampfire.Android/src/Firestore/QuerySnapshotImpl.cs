/*
 * Presents a Firestore QuerySnapshot as typed .NET results. Documents wraps each native snapshot
 * in DocumentSnapshotImpl, and ModelsFromData turns each document into a model through
 * DocumentSnapshotImpl.ModelFromData.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;

using Mivitor.Xampfire.Android.Utils;
using Android.Runtime;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Firestore
{
    public class QuerySnapshotImpl<T> : IQuerySnapshot<T> where T : BaseModel
    {
        public QuerySnapshot FSQuerySnapshot;

        public QuerySnapshotImpl(QuerySnapshot snapshot)
        {
            FSQuerySnapshot = snapshot;
        }

        public int Count => FSQuerySnapshot.Documents.Count;

        /// <summary>
        /// Builds a new array of new wrappers on every read, so keep the result when iterating more
        /// than once.
        /// </summary>
        public IDocumentSnapshot<T>[] Documents
        {
            get
            {
                return FSQuerySnapshot.Documents.Select<DocumentSnapshot, DocumentSnapshotImpl<T>>((DocumentSnapshot snap) => new DocumentSnapshotImpl<T>(snap)).ToArray();
            }                        
        }
        public List<T> ModelsFromData()
        {
            return ModelsFromData<T>();
        }

        /// <summary>
        /// U lets results be read as a different model type. Any document for which ModelFromData
        /// returns null adds a null entry rather than being skipped.
        /// </summary>
        public List<U> ModelsFromData<U>() where U : BaseModel
        {

            return FSQuerySnapshot.Documents.Select<DocumentSnapshot, U>((DocumentSnapshot snap) => new DocumentSnapshotImpl<U>(snap).ModelFromData()).ToList();
        }
    }
}
