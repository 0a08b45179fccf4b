/*
 * Runs searches by writing a request document to a Firestore collection and waiting on that
 * document until its response field is filled. Each query builds a Search model with a fresh id
 * and the current user's uid, adds it, and attaches a snapshot listener whose callbacks complete a
 * TaskCompletionSource. Once the task is settled by a response, unreadable data or a listener
 * error, the callback invokes the Action that AddSnapshotListener returned. The helpers fix the
 * index and type names and build the request for prayer text search and group distance search.
 */
using Obvodor.Framework.Elasticsearch.Query;
using static Obvodor.Framework.Google.Firebase;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using System.Threading.Tasks;
using Obvodor.Models;

namespace Obvodor.Framework.Elasticsearch
{
    public static class Client
    {
        /// <summary>
        /// Both query overloads write their request documents through this typed collection
        /// reference.
        /// </summary>
        private static ICollectionReference<Search<T, U>> GetCollectionReference<T, U>()
            where T : BaseQuery
            where U : BaseModel
        {
            return Firestore.GetCollection<Search<T, U>>();
        }
        
        /// <summary>
        /// Sends the text as the q field with a null Body, so the request type is just BaseQuery.
        /// </summary>
        public static Task<Search<BaseQuery, U>> Query<U>(string index, string type, string query) where U : BaseModel
        {
            // The id is generated up front and set on the model, so the written document has a
            // known id.
            var id = Firestore.GenerateUid();
            var handle = GetCollectionReference<BaseQuery, U>();
            // The returned task completes from the snapshot listener, or faults when the write or
            // the listener fails; if the listener never sees a response, the task never completes.
            var tsc = new TaskCompletionSource<Search<BaseQuery, U>>();
            Task.Run(async () =>
            {
                var model = new Search<BaseQuery, U>
                {
                    Id = id,
                    UserId = Auth.CurrentUser.Uid,
                    Request = new Search<BaseQuery, U>.SearchRequest
                    {
                        Index = index,
                        Type = type,
                        Body = null,
                        Query = query
                    }
                };
                var docRef = await handle.AddAsync(ref model);
                // Declared before assignment so the callbacks can refer to it; if a callback ran
                // before the assignment, the null-conditional call would do nothing.
                System.Action listener = null;
                listener = docRef.AddSnapshotListener(snap =>
                {
                    var result = snap.ModelFromData();
                    // A snapshot whose data cannot be turned into the model faults the task.
                    if (result == null)
                    {
                        tsc.SetException(new System.Exception("Unable to process response"));
                        listener?.Invoke();
                        return;
                    }
                    // Snapshots where Response is still null, such as the document as first
                    // written, leave the task pending.
                    if (result.Response != null)
                    {
                        tsc.SetResult(result);
                        listener?.Invoke();
                    }
                }, err =>
                {
                    tsc.TrySetException(new System.Exception(err));
                    listener?.Invoke();
                });
            }).ContinueWith(t =>
            {
                // Exceptions in the Task.Run body, such as a failed AddAsync, reach the caller
                // only through this continuation; TrySetException does not throw if the task was
                // already completed.
                if (t.IsFaulted)
                    tsc.TrySetException(t.Exception.InnerExceptions);
            });
            return tsc.Task;
        }
        
        /// <summary>
        /// Same flow as the text overload, but sends a structured query as Body and leaves Query
        /// null.
        /// </summary>
        public static Task<Search<T, U>> Query<T, U>(string index, string type, T body)
            where T : BaseQuery
            where U : BaseModel
        {
            var id = Firestore.GenerateUid();
            var handle = GetCollectionReference<T, U>();
            var tsc = new TaskCompletionSource<Search<T, U>>();
            Task.Run(async () =>
            {
                var model = new Search<T, U>
                {
                    Id = id,
                    UserId = Auth.CurrentUser.Uid,
                    Request = new Search<T, U>.SearchRequest
                    {
                        Index = index,
                        Type = type,
                        Body = body
                    }
                };
                var docRef = await handle.AddAsync(ref model);
                System.Action listener = null;
                listener = docRef.AddSnapshotListener(snap =>
                {
                    var result = snap.ModelFromData();
                    if (result == null)
                    {
                        tsc.SetException(new System.Exception("Unable to process response"));
                        listener?.Invoke();
                        return;
                    }
                    if (result.Response != null)
                    {
                        tsc.SetResult(result);
                        listener?.Invoke();
                    } 
                }, err =>
                {
                    tsc.TrySetException(new System.Exception(err));
                    listener?.Invoke();
                });
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    tsc.TrySetException(t.Exception.InnerExceptions);
            });
    
            return tsc.Task;
        }
        
        
        #region Helpers
        
        public static Task<Search<BaseQuery, Prayer>> QueryPrayers(string text)
        {
            // Prayers are searched in an index and type that are both named "prayers".
            return Query<Prayer>("prayers", "prayers", text);
        }
        
        public static Task<Search<GeoPointByDistance, Models.Groups.Group>> QueryGroupsFromPointByDistance(double lat, double lon, double distanceInMiles)
        {
            // The radius is in miles; for example, 10 becomes the distance string "10mi".
            return Query<GeoPointByDistance, Models.Groups.Group>("groups", "groups", 
                new GeoPointByDistance(lat, lon, distanceInMiles));
        }
        #endregion

    }
}
