// Stand-in for Google Cloud Firestore: the SDK's queries, collection and document references, snapshots and listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obvodor.Host.Firebase
{
    /// <summary>
    /// Each method returns a new query and leaves this one unchanged.
    /// </summary>
    public class Query<T> : IQuery<T> where T : BaseModel
    {
        internal readonly Firestore Db;
        internal readonly Firestore.QuerySpec Spec;

        internal Query(Firestore db, Firestore.QuerySpec spec)
        {
            Db = db;
            Spec = spec;
        }

        Query<T> With(Action<Firestore.QuerySpec> change)
        {
            var spec = Spec.Copy();
            change(spec);
            return new Query<T>(Db, spec);
        }

        static JToken Token(object value) => value == null ? JValue.CreateNull() : JToken.FromObject(value);

        static Firestore.Cursor Cursor(IDocumentSnapshot<T> snapshot, bool inclusive)
        {
            var snap = (DocumentSnapshot<T>)snapshot;
            return new Firestore.Cursor { SnapshotPath = snap.Path, SnapshotDoc = snap.Doc, Inclusive = inclusive };
        }

        public IQuery<T> Where(string path, string comparator, object value) => With(s => s.Filters.Add((path, comparator, Token(value))));

        public IQuery<T> Where(WhereClause whereClause) => Where(whereClause.Field, whereClause.Comparator, whereClause.Value);

        public IQuery<T> StartOffset(IDocumentSnapshot<T> snapshot, bool inclusive) => With(s => s.Start = Cursor(snapshot, inclusive));

        public IQuery<T> StartOffset(object[] fieldValues, bool inclusive) => With(s => s.Start = new Firestore.Cursor { Values = fieldValues.Select(Token).ToArray(), Inclusive = inclusive });

        public IQuery<T> EndOffset(IDocumentSnapshot<T> snapshot, bool inclusive) => With(s => s.End = Cursor(snapshot, inclusive));

        public IQuery<T> EndOffset(object[] fieldValues, bool inclusive) => With(s => s.End = new Firestore.Cursor { Values = fieldValues.Select(Token).ToArray(), Inclusive = inclusive });

        public IQuery<T> OrderBy(string field, bool descending = false) => With(s => s.Orders.Add((field, descending)));

        public IQuery<T> Limit(int limit) => With(s => s.Limit = limit);

        QuerySnapshot<T> Snapshot(List<KeyValuePair<string, JObject>> docs)
        {
            return new QuerySnapshot<T>(docs.Select(d => new DocumentSnapshot<T>(d.Key, d.Value)).ToArray());
        }

        public Task<IQuerySnapshot<T>> QueryAsync()
        {
            return Task.FromResult<IQuerySnapshot<T>>(Snapshot(Db.Run(Spec)));
        }

        /// <summary>
        /// The first snapshot reports every document as added; later ones report what was removed, added and modified
        /// since the last, each change before the snapshot that holds it.
        /// </summary>
        public Action AddSnapshotListener(Action<IQuerySnapshot<T>> onUpdate, Action<DocumentChangeType, IDocumentSnapshot<T>> onDocumentChange, Action<string> onError)
        {
            // onError is never called in this stub, unlike Firestore, which reports a failed
            // listen, such as one denied by security rules, through its error callback.
            List<KeyValuePair<string, JObject>> last = null;
            var listener = new Firestore.Listener();
            listener.Refresh = () =>
            {
                var now = Db.Run(Spec);
                var before = (last ?? new List<KeyValuePair<string, JObject>>()).ToDictionary(d => d.Key, d => d.Value);
                var changes = before.Keys.Except(now.Select(d => d.Key)).Select(p => (DocumentChangeType.Removed, new DocumentSnapshot<T>(p, before[p])))
                    .Concat(now.Where(d => !before.ContainsKey(d.Key)).Select(d => (DocumentChangeType.Added, new DocumentSnapshot<T>(d.Key, d.Value))))
                    .Concat(now.Where(d => before.ContainsKey(d.Key) && !JToken.DeepEquals(before[d.Key], d.Value)).Select(d => (DocumentChangeType.Modified, new DocumentSnapshot<T>(d.Key, d.Value))))
                    .ToList();
                if (last != null && changes.Count == 0)
                    return;
                last = now;
                var snapshot = Snapshot(now);
                StandIn.Dispatch(() =>
                {
                    if (listener.Removed)
                        return;
                    if (onDocumentChange != null)
                        foreach (var (type, doc) in changes)
                            onDocumentChange(type, doc);
                    onUpdate?.Invoke(snapshot);
                });
            };
            return Db.Listen(listener);
        }
    }

    public class CollectionRef<T> : Query<T>, ICollectionReference<T> where T : BaseModel
    {
        internal CollectionRef(Firestore db, string path) : base(db, new Firestore.QuerySpec { CollectionPath = path.Trim('/') })
        {
        }

        public string GetId() => Spec.CollectionPath.Split('/').Last();

        public string GetPath() => Spec.CollectionPath;

        /// <summary>
        /// Null for a top-level collection.
        /// </summary>
        public IDocumentReference<T> GetParent()
        {
            var at = Spec.CollectionPath.LastIndexOf('/');
            return at < 0 ? null : new DocumentRef<T>(Db, Spec.CollectionPath.Substring(0, at));
        }

        /// <summary>
        /// A model without an Id gets a new one, written back to it after the model is serialized, as the SDK wrapper
        /// does; overwrite=false merges.
        /// </summary>
        public Task<IDocumentReference<T>> AddAsync(ref T modelRef, bool overwrite = false)
        {
            var fields = modelRef.ToDictionary();
            var id = modelRef.Id ?? Db.GenerateUid();
            modelRef.Id = id;
            return AddAsync(id, fields, overwrite);
        }

        public Task<IDocumentReference<T>> AddAsync(string documentId, Dictionary<string, object> fields, bool overwrite = false)
        {
            var doc = GetDocument(documentId ?? Db.GenerateUid());
            Db.Set(doc.GetPath(), fields, !overwrite);
            return Task.FromResult(doc);
        }

        public IDocumentReference<T> GetDocument(string path) => new DocumentRef<T>(Db, $"{Spec.CollectionPath}/{path}");
    }

    public class DocumentRef<T> : IDocumentReference<T> where T : BaseModel
    {
        readonly Firestore db;
        readonly string path;

        internal DocumentRef(Firestore db, string path)
        {
            this.db = db;
            this.path = path.Trim('/');
        }

        public string GetId() => path.Split('/').Last();

        public string GetPath() => path;

        public ICollectionReference<T> GetParent() => new CollectionRef<T>(db, path.Substring(0, Math.Max(path.LastIndexOf('/'), 0)));

        /// <summary>
        /// The SDK hands the read back through a completion listener on the app's thread, after the caller has gone on.
        /// </summary>
        public Task<IDocumentSnapshot<T>> GetAsync()
        {
            var read = new TaskCompletionSource<IDocumentSnapshot<T>>();
            var snapshot = new DocumentSnapshot<T>(path, db.Get(path));
            StandIn.Dispatch(() => read.SetResult(snapshot));
            return read.Task;
        }

        public ICollectionReference<T> GetCollection(string explicitPath = null) => GetCollection<T>(explicitPath);

        public ICollectionReference<U> GetCollection<U>(string explicitPath = null) where U : BaseModel
        {
            return new CollectionRef<U>(db, $"{path}/{explicitPath ?? BaseModel.GetCollectionName<U>()}");
        }

        public Task DeleteAsync()
        {
            db.Remove(path);
            return Task.CompletedTask;
        }

        public Task UpdateAsync(T model) => UpdateAsync(model.ToDictionary());

        public Task UpdateAsync(Dictionary<string, object> fields)
        {
            try
            {
                db.Update(path, fields);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        /// <summary>
        /// The first snapshot comes at once (Exists false for a missing document), then one for each change.
        /// </summary>
        public Action AddSnapshotListener(Action<IDocumentSnapshot<T>> onChanged, Action<string> onError)
        {
            // As in the query listener, onError goes unused here, while Firestore calls it when
            // the listen fails.
            JObject last = null;
            var first = true;
            var listener = new Firestore.Listener();
            listener.Refresh = () =>
            {
                var now = db.Get(path);
                if (!first && JToken.DeepEquals(last, now))
                    return;
                first = false;
                last = now;
                var snapshot = new DocumentSnapshot<T>(path, now);
                StandIn.Dispatch(() =>
                {
                    if (!listener.Removed)
                        onChanged(snapshot);
                });
            };
            return db.Listen(listener);
        }
    }

    public class DocumentSnapshot<T> : IDocumentSnapshot<T> where T : BaseModel
    {
        internal readonly string Path;
        internal readonly JObject Doc;

        internal DocumentSnapshot(string path, JObject doc)
        {
            Path = path;
            Doc = doc;
        }

        public string Id => Path.Split('/').Last();

        public bool Exists => Doc != null;

        /// <summary>
        /// Null for a missing document.
        /// </summary>
        public Dictionary<string, object> Data => (Dictionary<string, object>)Firestore.ToPlain(Doc, false);

        /// <summary>
        /// A dotted path; timestamps come back as DateTime and {latitude, longitude} maps as GeoPoint.
        /// </summary>
        public object GetField(string keyPath) => Doc == null ? null : Firestore.ToPlain(Firestore.FieldAt(Doc, keyPath), true);

        /// <summary>
        /// Round-trips the data through JSON into T and stamps the Id and path from the snapshot.
        /// </summary>
        public T ModelFromData()
        {
            if (Doc == null)
                return null;
            var model = JsonConvert.DeserializeObject<T>(Doc.ToString(Formatting.None));
            if (model != null)
            {
                model.Id = Id;
                model.DocRefPath = Path;
            }
            return model;
        }
    }

    public class QuerySnapshot<T> : IQuerySnapshot<T> where T : BaseModel
    {
        internal QuerySnapshot(IDocumentSnapshot<T>[] documents)
        {
            Documents = documents;
        }

        public int Count => Documents.Length;

        public IDocumentSnapshot<T>[] Documents { get; }

        public List<T> ModelsFromData() => Documents.Select(d => d.ModelFromData()).ToList();
    }
}
