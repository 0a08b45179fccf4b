/*
 * Wraps an immutable Firestore Query. Where, OrderBy, Limit and the offset methods each return a
 * new QueryImpl around the derived query, so calls chain without changing the original. Filter and
 * cursor values are converted with DataConvert.ToJavaObject first. QueryAsync awaits a single
 * fetch through TaskListener. AddSnapshotListener registers a live listener through the internal
 * EventListener adapter, which casts each Java event value to the expected type before invoking a
 * .NET callback.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.Gms.Tasks;
using Android.Runtime;

using Firebase.Firestore;

using Mivitor.Xampfire;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Firestore
{
    public class QueryImpl<T> : IQuery<T> where T : BaseModel
    {
        public Query FSQuery;

        public QueryImpl(Query query)
        {
            FSQuery = query;
        }

        /// <summary>
        /// inclusive selects EndAt, which keeps the cursor document, or EndBefore, which stops just
        /// before it. The cast requires a DocumentSnapshotImpl and throws InvalidCastException for
        /// any other IDocumentSnapshot.
        /// </summary>
        public IQuery<T> EndOffset(IDocumentSnapshot<T> snapshot, bool inclusive)
        {
            var docSnapshot = ((DocumentSnapshotImpl<T>)snapshot).FSDocumentSnapshot;
            var query = inclusive ? FSQuery.EndAt(docSnapshot) : FSQuery.EndBefore(docSnapshot);
            return new QueryImpl<T>(query);
        }

        /// <summary>
        /// Values line up with the query's OrderBy fields in order. For example, after
        /// OrderBy("age"), passing {30} with inclusive true ends at age 30.
        /// </summary>
        public IQuery<T> EndOffset(object[] fieldValues, bool inclusive)
        {
            var values = fieldValues.Select(v => DataConvert.ToJavaObject(v)).ToArray();
            Java.Util.ArrayList list = new Java.Util.ArrayList(fieldValues);            
            Query query = inclusive ? FSQuery.EndAt(values) : FSQuery.EndBefore(values);
            return new QueryImpl<T>(query);
        }

        public IQuery<T> Limit(int limit)
        {
            return new QueryImpl<T>(FSQuery.Limit(limit));
        }

        public IQuery<T> OrderBy(string field, bool descending = false)
        {
            return new QueryImpl<T>(FSQuery.OrderBy(field, descending? Query.Direction.Descending : Query.Direction.Ascending));
        }

        /// <summary>
        /// inclusive selects StartAt, which includes the cursor document, or StartAfter, which
        /// skips it. The same DocumentSnapshotImpl cast applies.
        /// </summary>
        public IQuery<T> StartOffset(IDocumentSnapshot<T> snapshot, bool inclusive)
        {
            var docSnapshot = ((DocumentSnapshotImpl<T>)snapshot).FSDocumentSnapshot;
            var query = inclusive ? FSQuery.StartAt(docSnapshot) : FSQuery.StartAfter(docSnapshot);
            return new QueryImpl<T>(query);
        }

        /// <summary>
        /// Values are matched against the OrderBy fields in order, as in EndOffset.
        /// </summary>
        public IQuery<T> StartOffset(object[] fieldValues, bool inclusive)
        {
            var values = fieldValues.Select(v => DataConvert.ToJavaObject(v)).ToArray();                        
            Query query = inclusive ? FSQuery.StartAt(values) : FSQuery.StartAfter(values);
            return new QueryImpl<T>(query);
        }

        public IQuery<T> Where(WhereClause clause)
        {
            return Where(clause.Field, clause.Comparator, clause.Value);
        }

        /// <summary>
        /// Only "=", "==", "&lt;", "&lt;=", "&gt;" and "&gt;=" are mapped, and "=" and "==" both
        /// produce an equality filter. Any other comparator returns null instead of a query.
        /// </summary>
        public IQuery<T> Where(string path, string comparator, object value)
        {
            switch (comparator)
            {
                case "=":
                case "==":
                    return new QueryImpl<T>(FSQuery.WhereEqualTo(path, DataConvert.ToJavaObject(value)));
                case "<":
                    return new QueryImpl<T>(FSQuery.WhereLessThan(path, DataConvert.ToJavaObject(value)));
                case "<=":
                    return new QueryImpl<T>(FSQuery.WhereLessThanOrEqualTo(path, DataConvert.ToJavaObject(value)));
                case ">":
                    return new QueryImpl<T>(FSQuery.WhereGreaterThan(path, DataConvert.ToJavaObject(value)));
                case ">=":
                    return new QueryImpl<T>(FSQuery.WhereGreaterThanOrEqualTo(path, DataConvert.ToJavaObject(value)));
                default:
                    return null;
            }
        }

        public async Task<IQuerySnapshot<T>> QueryAsync()
        {
            var querySnapshot = await new TaskListener<QuerySnapshot>(FSQuery.Get()).ListenAsync();
            return new QuerySnapshotImpl<T>(querySnapshot);
        }

        /// <summary>
        /// For each error-free event, onDocumentChange (when given) is called once per changed
        /// document with its change type, and then onUpdate receives the whole snapshot. Errors go
        /// only to onError, as the exception message. If registration throws, the exception is
        /// written to the console and null is returned instead of a remover Action.
        /// </summary>
        public Action AddSnapshotListener(Action<IQuerySnapshot<T>> onUpdate, Action<DocumentChangeType, IDocumentSnapshot<T>> onDocumentChange, Action<string> onError)
        {
            IListenerRegistration listener = null;

            try
            {
                listener = FSQuery.AddSnapshotListener(new EventListener<QuerySnapshot>((QuerySnapshot querySnap, Exception error) =>
                {
                    var snapshot = new QuerySnapshotImpl<T>(querySnap);
                    if (error == null)
                    {
                        if (onDocumentChange != null)
                        {
                            foreach (var documentChange in querySnap.DocumentChanges)
                            {
                                var documentChangeSnapshot = new DocumentSnapshotImpl<T>(documentChange.Document);
                                onDocumentChange(DataConvert.DocumentChangeType(documentChange.GetType()), documentChangeSnapshot);
                            }
                        }
                        onUpdate?.Invoke(snapshot);                        
                    }
                    
                    else onError?.Invoke(error.Message);
                }));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }

            if (listener == null) return null;
            else return listener.Remove;

        }
    }

    /// <summary>
    /// Adapts Firestore's Java IEventListener to a .NET callback, so one class serves both document
    /// and query listeners.
    /// </summary>
    internal class EventListener<T> : Java.Lang.Object, IEventListener where T : class, IJavaObject
    {
        Action<T, Exception> Callback;

        public EventListener(Action<T, Exception> action)
        {
            Callback = action;
        }

        public void OnEvent(Java.Lang.Object value, FirebaseFirestoreException error)
        {
            // A null Java value reaches the callback as null. On failure, the callback may
            // therefore receive a null value alongside the error.
            Callback?.Invoke(value?.JavaCast<T>() ?? default(T),  error);
        }
    }
}
