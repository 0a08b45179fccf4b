// Stand-in for Google Cloud Firestore (the Firebase document database): documents kept in memory and in the state
// folder, queried and listened to as the SDK does, with createdAt/updatedAt stamped on write as the backend does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json.Linq;

namespace Obvodor.Host.Firebase
{
    public class Firestore : IFirestore
    {
        /// <summary>
        /// The value that removes a field in an update or a merge.
        /// </summary>
        class DeleteSentinel
        {
        }

        internal class Listener
        {
            public bool Removed;
            public Action Refresh;
        }

        static readonly DeleteSentinel Delete = new DeleteSentinel();

        readonly string file;
        readonly Dictionary<string, JObject> docs;
        readonly List<Listener> listeners = new List<Listener>();
        readonly object gate = new object();

        /// <summary>
        /// Raised after each write with the document's path and its new content (null when deleted), so the
        /// host's backend can answer it.
        /// </summary>
        public event Action<string, JObject> Written;

        public Firestore(string stateDir)
        {
            file = Path.Combine(stateDir, "firestore.json");
            docs = StandIn.Load<Dictionary<string, JObject>>(file);
        }

        public object FieldValueDelete => Delete;

        public string GenerateUid() => StandIn.RandomId(20);

        public ICollectionReference<T> GetCollection<T>(string explicitPath = null) where T : BaseModel
        {
            return new CollectionRef<T>(this, explicitPath ?? BaseModel.GetCollectionName<T>());
        }

        public IDocumentReference<T> GetDocument<T>(string explicitPath = null) where T : BaseModel
        {
            return new DocumentRef<T>(this, explicitPath ?? BaseModel.GetCollectionName<T>());
        }

        /// <summary>
        /// Loads the seed only into an empty store: data/firestore.json ({path: document}), and under data/firestore/
        /// either {collection path}/{id}.json (one document) or {collection path}.json ({id: document}).
        /// </summary>
        public void LoadSeed(string dataDir)
        {
            lock (gate)
            {
                if (docs.Count > 0)
                    return;
                var seed = new Dictionary<string, JObject>();
                var mapFile = Path.Combine(dataDir, "firestore.json");
                if (File.Exists(mapFile))
                {
                    foreach (var pair in StandIn.Load<Dictionary<string, JObject>>(mapFile))
                        seed[pair.Key.Trim('/')] = pair.Value;
                }
                var folder = Path.Combine(dataDir, "firestore");
                if (Directory.Exists(folder))
                {
                    foreach (var path in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
                    {
                        var rel = Path.ChangeExtension(Path.GetRelativePath(folder, path), null).Replace('\\', '/');
                        if (rel.Split('/').Length % 2 == 0)
                            seed[rel] = StandIn.Load<JObject>(path);
                        else
                            foreach (var pair in StandIn.Load<Dictionary<string, JObject>>(path))
                                seed[rel + "/" + pair.Key] = pair.Value;
                    }
                }
                foreach (var pair in seed)
                {
                    Stamp(pair.Value, null);
                    docs[pair.Key] = pair.Value;
                }
                StandIn.Save(file, docs);
            }
        }

        #region The store, as the host's backend sees it

        public JObject Get(string path)
        {
            lock (gate)
            {
                return docs.TryGetValue(path.Trim('/'), out var doc) ? (JObject)doc.DeepClone() : null;
            }
        }

        /// <summary>
        /// The documents directly in a collection, by path.
        /// </summary>
        public List<KeyValuePair<string, JObject>> List(string collectionPath)
        {
            var prefix = collectionPath.Trim('/') + "/";
            lock (gate)
            {
                return docs.Where(d => d.Key.StartsWith(prefix, StringComparison.Ordinal) && d.Key.IndexOf('/', prefix.Length) < 0)
                    .OrderBy(d => d.Key, StringComparer.Ordinal)
                    .Select(d => new KeyValuePair<string, JObject>(d.Key, (JObject)d.Value.DeepClone())).ToList();
            }
        }

        /// <summary>
        /// The documents of every collection with this id, wherever it stands (a collection group).
        /// </summary>
        public List<KeyValuePair<string, JObject>> ListGroup(string collectionId)
        {
            lock (gate)
            {
                return docs.Where(d => d.Key.Split('/') is var parts && parts[parts.Length - 2] == collectionId)
                    .Select(d => new KeyValuePair<string, JObject>(d.Key, (JObject)d.Value.DeepClone())).ToList();
            }
        }

        /// <summary>
        /// Writes a document; merge keeps the fields not given and merges nested maps.
        /// </summary>
        public void Set(string path, IDictionary<string, object> fields, bool merge)
        {
            Write(path, old =>
            {
                var doc = merge && old != null ? old : new JObject();
                // A FieldValueDelete passed to a set without merge just leaves that key out here,
                // whereas Firestore rejects the write, since the delete value is allowed only in
                // update or in set with merge.
                Merge(doc, fields.ToDictionary(f => f.Key, f => f.Value is DeleteSentinel ? f.Value : ToToken(f.Value)));
                return doc;
            });
        }

        public void Set(string path, JObject doc, bool merge)
        {
            Set(path, doc.Properties().ToDictionary(p => p.Name, p => (object)p.Value), merge);
        }

        /// <summary>
        /// Updates the fields of an existing document; keys are dotted field paths.
        /// </summary>
        public void Update(string path, IDictionary<string, object> fields)
        {
            Write(path, old =>
            {
                if (old == null)
                    throw new InvalidOperationException($"NOT_FOUND: No document to update: projects/obvodor/databases/(default)/documents/{path.Trim('/')}");
                foreach (var field in fields)
                {
                    var keys = field.Key.Split('.');
                    var parent = old;
                    foreach (var key in keys.Take(keys.Length - 1))
                    {
                        if (!(parent[key] is JObject child))
                            parent[key] = child = new JObject();
                        parent = child;
                    }
                    if (field.Value is DeleteSentinel)
                        parent.Remove(keys.Last());
                    else
                        parent[keys.Last()] = ToToken(field.Value);
                }
                return old;
            });
        }

        public void Remove(string path)
        {
            Write(path, old => null);
        }

        #endregion

        static JToken ToToken(object value)
        {
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        static void Merge(JObject doc, Dictionary<string, object> fields)
        {
            foreach (var field in fields)
            {
                if (field.Value is DeleteSentinel)
                    doc.Remove(field.Key);
                else if (field.Value is JObject map && doc[field.Key] is JObject existing)
                    Merge(existing, map.Properties().ToDictionary(p => p.Name, p => (object)p.Value));
                else
                    doc[field.Key] = ((JToken)field.Value).DeepClone();
            }
        }

        /// <summary>
        /// What the backend does on each write: createdAt when the document is new (or kept when a write blanks it),
        /// updatedAt always.
        /// </summary>
        static void Stamp(JObject doc, JObject old)
        {
            var now = DateTime.Now;
            if (!IsDate(doc["createdAt"]))
                doc["createdAt"] = IsDate(old?["createdAt"]) ? old["createdAt"].DeepClone() : now;
            if (old != null || !IsDate(doc["updatedAt"]))
                doc["updatedAt"] = now;
        }

        static bool IsDate(JToken token)
        {
            return token?.Type == JTokenType.Date && token.Value<DateTime>() != DateTime.MinValue;
        }

        void Write(string path, Func<JObject, JObject> change)
        {
            path = path.Trim('/');
            JObject next;
            lock (gate)
            {
                docs.TryGetValue(path, out var old);
                next = change((JObject)old?.DeepClone());
                if (next == null)
                {
                    docs.Remove(path);
                }
                else
                {
                    Stamp(next, old);
                    docs[path] = next;
                }
                StandIn.Save(file, docs);
                foreach (var listener in listeners.ToList())
                    listener.Refresh();
            }
            Written?.Invoke(path, (JObject)next?.DeepClone());
        }

        internal Action Listen(Listener listener)
        {
            lock (gate)
            {
                listeners.Add(listener);
                listener.Refresh();
            }
            return () =>
            {
                lock (gate)
                {
                    listener.Removed = true;
                    listeners.Remove(listener);
                }
            };
        }

        #region Queries

        /// <summary>
        /// The value at a dotted field path, or null when it is missing.
        /// </summary>
        internal static JToken FieldAt(JObject doc, string fieldPath)
        {
            JToken current = doc;
            foreach (var key in fieldPath.Split('.'))
            {
                current = (current as JObject)?[key];
            }
            return current;
        }

        /// <summary>
        /// Firestore's order of types: null, booleans, numbers, timestamps, strings, bytes, arrays, maps.
        /// </summary>
        static int Rank(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Null: return 0;
                case JTokenType.Boolean: return 1;
                case JTokenType.Integer:
                case JTokenType.Float: return 2;
                case JTokenType.Date: return 3;
                case JTokenType.Bytes: return 5;
                case JTokenType.Array: return 6;
                case JTokenType.Object: return 7;
                default: return 4;
            }
        }

        internal static int Compare(JToken a, JToken b)
        {
            var rank = Rank(a).CompareTo(Rank(b));
            if (rank != 0)
                return rank;
            switch (a.Type)
            {
                case JTokenType.Null: return 0;
                case JTokenType.Boolean: return a.Value<bool>().CompareTo(b.Value<bool>());
                case JTokenType.Integer:
                case JTokenType.Float: return a.Value<double>().CompareTo(b.Value<double>());
                case JTokenType.Date: return a.Value<DateTime>().ToUniversalTime().CompareTo(b.Value<DateTime>().ToUniversalTime());
                case JTokenType.Array:
                    var pairs = a.Zip(b, Compare).FirstOrDefault(c => c != 0);
                    return pairs != 0 ? pairs : a.Count().CompareTo(b.Count());
                // Maps are ordered by their JSON text here, whereas Firestore compares maps key by
                // key and then value by value, so results ordered on map fields can come out in
                // another order.
                case JTokenType.Object: return JToken.DeepEquals(a, b) ? 0 : string.CompareOrdinal(a.ToString(), b.ToString());
                default: return string.CompareOrdinal(a.ToString(), b.ToString());
            }
        }

        static bool Matches(JToken field, string comparator, JToken value)
        {
            if (field == null || Rank(field) != Rank(value))
                return false;
            var c = Compare(field, value);
            switch (comparator)
            {
                case "=":
                case "==": return c == 0;
                case "<": return c < 0;
                case "<=": return c <= 0;
                case ">": return c > 0;
                case ">=": return c >= 0;
                // Only equality and range comparators run here; Firestore's other operators, such
                // as !=, in, not-in and array-contains, end in this exception instead of
                // filtering.
                default: throw new ArgumentException($"Unsupported comparator {comparator}");
            }
        }

        internal class Cursor
        {
            public JToken[] Values;
            public string SnapshotPath;
            public JObject SnapshotDoc;
            public bool Inclusive;
        }

        internal class QuerySpec
        {
            public string CollectionPath;
            public List<(string Field, string Comparator, JToken Value)> Filters = new List<(string, string, JToken)>();
            public List<(string Field, bool Descending)> Orders = new List<(string, bool)>();
            public int Limit = -1;
            public Cursor Start, End;

            public QuerySpec Copy()
            {
                var copy = (QuerySpec)MemberwiseClone();
                copy.Filters = Filters.ToList();
                copy.Orders = Orders.ToList();
                return copy;
            }
        }

        /// <summary>
        /// Runs a query as the backend does: filters, order (by the fields asked, then by document id), cursors and limit.
        /// </summary>
        internal List<KeyValuePair<string, JObject>> Run(QuerySpec query)
        {
            var orders = query.Orders.ToList();
            var inequality = query.Filters.FirstOrDefault(f => f.Comparator != "==" && f.Comparator != "=");
            if (orders.Count == 0 && inequality.Field != null)
                orders.Add((inequality.Field, false));
            orders.Add(("__name__", orders.Count > 0 && orders.Last().Descending));

            JToken Key(string path, JObject doc, string field) => field == "__name__" ? path.Split('/').Last() : FieldAt(doc, field) ?? JValue.CreateNull();
            int Position(string path, JObject doc, JToken[] values)
            {
                for (var i = 0; i < values.Length && i < orders.Count; i++)
                {
                    var c = Compare(Key(path, doc, orders[i].Field), values[i]);
                    if (c != 0)
                        return orders[i].Descending ? -c : c;
                }
                return 0;
            }
            JToken[] CursorValues(Cursor cursor) => cursor.Values ?? orders.Select(o => Key(cursor.SnapshotPath, cursor.SnapshotDoc, o.Field)).ToArray();

            IEnumerable<KeyValuePair<string, JObject>> result = List(query.CollectionPath)
                .Where(d => query.Filters.All(f => Matches(FieldAt(d.Value, f.Field), f.Comparator, f.Value)))
                .Where(d => query.Orders.All(o => FieldAt(d.Value, o.Field) != null))
                .OrderBy(d => d, Comparer<KeyValuePair<string, JObject>>.Create((x, y) => Position(x.Key, x.Value, orders.Select(o => Key(y.Key, y.Value, o.Field)).ToArray())));
            if (query.Start != null)
            {
                var values = CursorValues(query.Start);
                result = result.Where(d => Position(d.Key, d.Value, values) is var p && (p > 0 || p == 0 && query.Start.Inclusive));
            }
            if (query.End != null)
            {
                var values = CursorValues(query.End);
                result = result.Where(d => Position(d.Key, d.Value, values) is var p && (p < 0 || p == 0 && query.End.Inclusive));
            }
            // Any negative Limit means no limit here and zero gives an empty result, whereas
            // Firestore rejects a limit below one.
            if (query.Limit >= 0)
                result = result.Take(query.Limit);
            return result.ToList();
        }

        #endregion

        /// <summary>
        /// A stored value as the SDK hands it to .NET: maps as dictionaries (or GeoPoint when asked), arrays as lists,
        /// timestamps as DateTime.
        /// </summary>
        internal static object ToPlain(JToken token, bool geoPoints)
        {
            switch (token)
            {
                case null:
                    return null;
                case JObject map when geoPoints && map.Count == 2 && map["latitude"] != null && map["longitude"] != null:
                    return map.ToObject<GeoPoint>();
                case JObject map:
                    return map.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value, geoPoints));
                case JArray list:
                    return list.Select(t => ToPlain(t, geoPoints)).ToList();
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
