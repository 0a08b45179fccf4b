/*
 * Wraps a Firestore CollectionReference for models of type T. It inherits QueryImpl, so a
 * collection can also be filtered and fetched directly. Both AddAsync overloads convert the fields
 * to Java objects and pick a document, either the given id or a fresh one from
 * FirestoreImpl.NewUid. They write it with Set and return a .NET Task that AddAsyncListener
 * completes when the Android write task finishes. The navigation methods wrap the parent document
 * and the child documents in DocumentReferenceImpl.
 */
using Android.Gms.Tasks;
using Firebase.Firestore;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using AndroidTask = Android.Gms.Tasks.Task;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Firestore
{
    public class CollectionReferenceImpl<T> : QueryImpl<T>, ICollectionReference<T> where T : BaseModel
    {
        public CollectionReference FSCollectionReference;

        public CollectionReferenceImpl(CollectionReference collection) : base(collection)
        {
            FSCollectionReference = collection;
        }

        /// <summary>
        /// model.Id is assigned before the write finishes, so the caller sees the chosen id even
        /// while the write is pending or if it fails. With overwrite false, Set merges into any
        /// existing fields; with true, it replaces the whole document.
        /// </summary>
        public Task<IDocumentReference<T>> AddAsync(ref T model, bool overwrite = false)
        {
            var jo = DataConvert.ToJavaObjectDict(model.ToDictionary());
            var docRef = FSCollectionReference.Document((model.Id ?? FirestoreImpl.NewUid()));
            AndroidTask task;
            if (overwrite) task = docRef.Set(jo); else task = docRef.Set(jo, SetOptions.Merge());
            model.Id = docRef.Id;

            return new AddAsyncListener(task, docRef).Task;
        }

        /// <summary>
        /// Same write path as the model overload, but the fields come from the caller's dictionary
        /// and no model is updated with the id.
        /// </summary>
        public Task<IDocumentReference<T>> AddAsync(string documentId, Dictionary<string, object> fields, bool overwrite = false)
        {
            var jo = DataConvert.ToJavaObjectDict(fields);
            var docRef = FSCollectionReference.Document((documentId ?? FirestoreImpl.NewUid()));
            AndroidTask task;
            if (overwrite) task = docRef.Set(jo); else task = docRef.Set(jo, SetOptions.Merge());

            return new AddAsyncListener(task, docRef).Task;
        }
        
        public IDocumentReference<T> GetDocument(string id)
        {
            return new DocumentReferenceImpl<T>(FSCollectionReference.Document(id));
        }

        public string GetId()
        {
            return FSCollectionReference.Id;
        }

        public IDocumentReference<T> GetParent()
        {
            return new DocumentReferenceImpl<T>(FSCollectionReference.Parent);
        }

        public string GetPath()
        {
            return FSCollectionReference.Path;
        }

        /// <summary>
        /// Awaits a task completion and returns a DocumentReference
        /// </summary>
        private class AddAsyncListener : Java.Lang.Object, IOnCompleteListener
        {
            TaskCompletionSource<IDocumentReference<T>> TaskCompletion;
            DocumentReference documentReference;

            /// <summary>
            /// Registering itself in the constructor ties the returned Task to the Android task.
            /// The Java.Lang.Object base is what lets it be passed to AddOnCompleteListener.
            /// </summary>
            public AddAsyncListener(AndroidTask task, DocumentReference docRef)
            {
                documentReference = docRef;
                TaskCompletion = new TaskCompletionSource<IDocumentReference<T>>();
                task.AddOnCompleteListener(this);
            }

            /// <summary>
            /// On success, yields a reference to the document chosen before the write; on failure,
            /// forwards the Android task's exception into the .NET Task.
            /// </summary>
            public void OnComplete(AndroidTask task)
            {
                if (task.IsSuccessful)
                    TaskCompletion.SetResult(new DocumentReferenceImpl<T>(documentReference));
                else
                    TaskCompletion.SetException(task.Exception);
            }

            public Task<IDocumentReference<T>> Task => TaskCompletion.Task;
        }
    }
}
