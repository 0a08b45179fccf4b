/*
 * Wraps a Firestore DocumentReference so callers can read, update, delete and watch a single
 * document through typed snapshots. Each async operation starts an Android task and awaits it
 * through TaskListener, and fetched results are wrapped in DocumentSnapshotImpl. Subcollection
 * names come from explicitPath or from BaseModel.GetCollectionName. Updates pass through
 * DataConvert.ToJavaObjectDict, so updating with a model sends its whole ToDictionary output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using Mivitor.Xampfire.Android.Utils;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Firestore
{
    public class DocumentReferenceImpl<T> : IDocumentReference<T> where T : BaseModel
    {
        private DocumentReference FSDocumentReference;

        public DocumentReferenceImpl(DocumentReference document)
        {
            FSDocumentReference = document;
        }

        /// <summary>
        /// explicitPath, when given, is relative to this document. Example: called on users/abc
        /// with "orders", it returns the users/abc/orders collection.
        /// </summary>
        public ICollectionReference<U> GetCollection<U>(string explicitPath = null) where U : BaseModel
        {
            var path = explicitPath ?? BaseModel.GetCollectionName<U>();
            return new CollectionReferenceImpl<U>(FSDocumentReference.Collection(path));
        }

        public ICollectionReference<T> GetCollection(string explicitPath = null)
        {
            return GetCollection<T>(explicitPath);
        }

        public async Task DeleteAsync()
        {
            await new TaskListener<Java.Lang.Void>(FSDocumentReference.Delete()).ListenAsync();            
        }

        public async Task<IDocumentSnapshot<T>> GetAsync()
        {            
            var result = await new TaskListener<DocumentSnapshot>(FSDocumentReference.Get()).ListenAsync();
            return new DocumentSnapshotImpl<T>(result);
        }

        public string GetId()
        {
            return FSDocumentReference.Id;
        }

        public ICollectionReference<T> GetParent()
        {
            return new CollectionReferenceImpl<T>(FSDocumentReference.Parent);
        }

        public string GetPath()
        {
            return FSDocumentReference.Path;
        }

        public async Task UpdateAsync(T model)
        {
            await UpdateAsync(model.ToDictionary());            
        }

        /// <summary>
        /// Firestore's Update changes only the listed fields of an existing document, unlike the
        /// Set used by AddAsync.
        /// </summary>
        public async Task UpdateAsync(Dictionary<string, object> fields)
        {
            var o = DataConvert.ToJavaObjectDict(fields);
            var task = FSDocumentReference.Update(o);         
            await new TaskListener<Java.Lang.Void>(task).ListenAsync();
        }

        /// <summary>
        /// The snapshot is wrapped before the error check, so it is built for error events too. The
        /// returned Action removes the Firestore listener and is the only handle for stopping
        /// updates.
        /// </summary>
        public Action AddSnapshotListener(Action<IDocumentSnapshot<T>> onChanged, Action<string> onError)
        {
            var l = FSDocumentReference.AddSnapshotListener(new EventListener<DocumentSnapshot>((DocumentSnapshot docSnap, Exception error) =>
            {
                var snap = new DocumentSnapshotImpl<T>(docSnap);
                if (error == null)
                    onChanged(snap);
                else
                    onError(error.ToString());
            }));
            return () => l.Remove();
        }
    }
}
